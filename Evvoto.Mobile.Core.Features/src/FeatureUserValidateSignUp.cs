/*
 * Baseline sign-up check: both names non-empty, the email, password and confirmation entries
 * Valid, and the terms accepted.
 */
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureUserValidateSignUp : IFeatureUserValidateSignUp
	{
		/// <summary>
		/// The other parameters are ignored. A whitespace-only name passes, since IsNullOrEmpty
		/// does not trim.
		/// </summary>
		public bool Execute(string firstName, string surname, EntryValidation emailValidated, EntryValidation passwordValidated, EntryValidation confirmPasswordValidated, string city, EntryValidation postcode, string dateOfBirth, string phone, bool termsAccepted, string gender) =>
			!string.IsNullOrEmpty(firstName) &&
			!string.IsNullOrEmpty(surname) &&
			emailValidated == EntryValidation.Valid &&
			passwordValidated == EntryValidation.Valid &&
			confirmPasswordValidated == EntryValidation.Valid &&
			termsAccepted;
	}
}
