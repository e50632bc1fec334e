/*
 * Checks email, password and UK postcode strings using regular expressions. The password rules
 * start from built-in defaults. Setup can replace the pattern and length limits, and Init replaces
 * the pattern with one fetched from the server. A password must pass both the length limits and
 * the pattern, so the stricter of the two applies.
 */
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class ValidationService : IValidationService
    {
        private readonly IFeatureValidationRegexPattern _getValidation;
        public int PasswordMinLength { get; set; }
        public int PasswordMaxLength { get; set; }
        private string PasswordPattern { get; set; }

        public ValidationService(IFeatureValidationRegexPattern getValidation = null)
        {
            _getValidation =  getValidation ?? Locator.Current.GetService<IFeatureValidationRegexPattern>();
            PasswordMinLength = 6;
            PasswordMaxLength = 16;
            // The pattern requires a lowercase letter, an uppercase letter and a digit, with 8 to
            // 16 non-space characters. For example, "Abc123" passes the default 6 to 16 length
            // check but fails this pattern.
            PasswordPattern = @"^(?=.*[a-z])(?=.*[A-Z])(?=.*[0-9])\S{8,16}$";
        }

        public IValidationService Setup(string pattern, int min = 6, int max = 16)
        {
            // A null or empty pattern keeps the current one, but min and max are always
            // overwritten.
            if (!string.IsNullOrEmpty(pattern))
                PasswordPattern = pattern;
            
            PasswordMinLength = min;
            PasswordMaxLength = max;
            
            return this;
        }

        public bool IsValidEmail(string email)
        {
            // The pattern has no anchors, so a match anywhere in the string is enough. Its letter
            // classes are lowercase only.
            return !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email, @"[a-z0-9]+[_a-z0-9\.-]*[a-z0-9]+@[a-z0-9-]+(\.[a-z0-9-]+)*(\.[a-z]{2,4})");
        }

        public bool IsValidPassword(string password)
        {
            return !string.IsNullOrWhiteSpace(password) &&
                   password.Length >= PasswordMinLength &&
                   password.Length <= PasswordMaxLength &&
                   Regex.IsMatch(password, PasswordPattern);
        }

        public async Task<IValidationService> Init()
        {
            // Replaces the pattern without checking it. Calling Setup afterwards with a non-empty
            // pattern would override this one.
            PasswordPattern = await _getValidation.Execute();
            return this;
        }

        public bool IsValidUKPostcode(string postcode)
        {
            // The pattern needs exactly one space. For example, "SW1A 1AA" matches as SW, 1, A, a
            // space, 1, then AA, and the $ anchor ties the match to the end of the string.
            return !string.IsNullOrWhiteSpace(postcode) &&
                   Regex.IsMatch(postcode,
                       @"[A-Za-z]{1,2}[0-9Rr][0-9A-Za-z]? [0-9][ABD-HJLNP-UW-Zabd-hjlnp-uw-z]{2,2}$");
        }
    }
}
