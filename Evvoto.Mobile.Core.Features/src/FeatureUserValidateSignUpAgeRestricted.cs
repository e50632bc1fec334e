/*
 * Checks a sign-up form with an age limit added to the usual rules: names filled, entries Valid
 * and terms accepted, plus a date of birth that parses and shows the user is at least 13.
 */
using System;
using System.Globalization;
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureUserValidateSignUpAgeRestricted : IFeatureUserValidateSignUp
    {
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
            string gender)
        {
            var dataValidated = false;
			// A null, empty or whitespace date leaves dataValidated false, so the whole check
			// fails.
			if (!string.IsNullOrWhiteSpace(dateOfBirth))
			{
				try
				{
					// Only a two-digit day, a two-digit month and a four-digit year joined by
					// hyphens parse. Slashes or a missing leading zero throw, and the empty catch
					// turns that into a failed check instead of an error.
					var dob = DateTime.ParseExact(dateOfBirth,
									"dd-MM-yyyy",
									CultureInfo.InvariantCulture);
					// The comparison is <=, so a user whose thirteenth birthday is today passes,
					// while one day short fails.
					dataValidated = dob.AddYears(13) <= DateTime.Today;
				}
				catch (Exception)
				{
				}
			}

			return !string.IsNullOrEmpty(firstName) &&
                   !string.IsNullOrEmpty(surname) &&
                   emailValidated == EntryValidation.Valid &&
                   passwordValidated == EntryValidation.Valid &&
                   confirmPasswordValidated == EntryValidation.Valid &&
                   dataValidated &&
                   termsAccepted;
        }
    }
}
