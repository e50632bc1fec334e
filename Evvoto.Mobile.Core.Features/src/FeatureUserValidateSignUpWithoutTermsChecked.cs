/*
 * Sign-up check with the same rules as FeatureUserValidateExtraDetailsSignUp: both names filled
 * and the email, password and confirmation entries Valid.
 */
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureUserValidateSignUpWithoutTermsChecked : IFeatureUserValidateSignUp
	{
		/// <summary>
		/// termsAccepted is ignored, so the form passes with the terms box unticked.
		/// </summary>
		public bool Execute(string firstName, string surname, EntryValidation emailValidated, EntryValidation passwordValidated, EntryValidation confirmPasswordValidated, string city, EntryValidation postcode, string dateOfBirth, string phone, bool termsAccepted, string gender) =>
			!string.IsNullOrEmpty(firstName) &&
			!string.IsNullOrEmpty(surname) &&
			emailValidated == EntryValidation.Valid &&
			passwordValidated == EntryValidation.Valid &&
			confirmPasswordValidated == EntryValidation.Valid;
	}
}
