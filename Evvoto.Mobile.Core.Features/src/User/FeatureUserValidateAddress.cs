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
            // Counts every character, spaces included, so "AB1 2CD" has length 7 and passes. A
            // shorter code passes with five or more non-space characters ending in the two letters
            // of its inward code, so "M1 1AE" and "M11AE" pass while "LS1 4A" fails.
            var postcodeLength = postcode.ToCharArray().Count();
            bool shortPostcode = postcode.Count(c => !char.IsWhiteSpace(c)) >= 5 && postcode.Trim().Reverse().Take(2).All(char.IsLetter);
            bool postCodeValid = postcodeLength <= 10 && (postcodeLength >= 7 || shortPostcode);

            return !string.IsNullOrWhiteSpace(name) &&
                   !string.IsNullOrWhiteSpace(addressLine1) &&
                   !string.IsNullOrWhiteSpace(city) &&
		           !string.IsNullOrWhiteSpace(country) &&
                   postCodeValid &&
                   !string.IsNullOrWhiteSpace(mobilePhone);
        }
    }
}
