using Evvoto.Mobile.Core.Interfaces;
using System.Linq;

namespace Evvoto.Mobile.Core.Features.User
{
    public class FeatureUserValidateAddress : IFeatureUserValidateAddress
    {
        public FeatureUserValidateAddress()
        {
        }

        /// <summary>
        /// All required fields must hold non-whitespace text; landline, second line and notes are
        /// not checked here.
        /// </summary>
        public bool Execute(string name, string addressLine1, string city, string postcode, string country, string mobilePhone)
        {
            if (string.IsNullOrWhiteSpace(postcode)) return false;
            // Counts every character, spaces included, so "AB1 2CD" has length 7 and passes, while
            // a 6-character code without a space fails.
            var cleanPostcode = postcode.ToCharArray().Count();
            bool postCodeValid = cleanPostcode >= 7 && cleanPostcode <= 10;

            return !string.IsNullOrWhiteSpace(name) &&
                   !string.IsNullOrWhiteSpace(addressLine1) &&
                   !string.IsNullOrWhiteSpace(city) &&
		           !string.IsNullOrWhiteSpace(country) &&
                   postCodeValid &&
                   !string.IsNullOrWhiteSpace(mobilePhone);
        }
    }
}
