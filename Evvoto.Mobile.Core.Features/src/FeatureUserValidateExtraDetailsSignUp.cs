/*
 * Checks a sign-up form by requiring both names to be filled and the email, password and
 * confirmation entries to be marked Valid.
 */
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureUserValidateExtraDetailsSignUp : IFeatureUserValidateSignUp
    {
        /// <summary>
        /// City, postcode, date of birth, phone, terms and gender come in through the shared
        /// IFeatureUserValidateSignUp signature but are not checked, so they may be empty or unset.
        /// </summary>
        public bool Execute(
            string firstName,
            string surname,
            EntryValidation emailValidated,
            EntryValidation passwordValidated,
            EntryValidation confirmPasswordValidated,
            string city,
            EntryValidation postcode,
            string dateOfBirth,
            string phone,
            bool termsAccepted,
            string gender) =>
            !string.IsNullOrEmpty(firstName) &&
            !string.IsNullOrEmpty(surname) &&
            emailValidated == EntryValidation.Valid &&
            passwordValidated == EntryValidation.Valid &&
            confirmPasswordValidated == EntryValidation.Valid;
    }
}
