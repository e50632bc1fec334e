/*
 * Checks a sign-up form that also needs a Valid postcode, on top of the names, the email, password
 * and confirmation entries, and accepted terms.
 */
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureUserValidateSignUpPostcode : IFeatureUserValidateSignUp
	{
		/// <summary>
		/// City, date of birth, phone and gender are not checked. The postcode's validity is taken
		/// from the EntryValidation the caller passes in.
		/// </summary>
		public bool Execute(string firstName, string surname, EntryValidation emailValidated, EntryValidation passwordValidated, EntryValidation confirmPasswordValidated, string city, EntryValidation postcode, string dateOfBirth, string phone, bool termsAccepted, string gender) =>
			!string.IsNullOrEmpty(firstName) &&
			!string.IsNullOrEmpty(surname) &&
			emailValidated == EntryValidation.Valid &&
			passwordValidated == EntryValidation.Valid &&
			postcode == EntryValidation.Valid &&
			confirmPasswordValidated == EntryValidation.Valid &&
			termsAccepted;
	}
}
