/*
 * Holds a user's profile, address, contact preferences and account state, with one
 * ApiUserContactMethod per contact method carrying its enabled flag.
 */
using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiCurrentUser
	{
		public int userId { get; set; }
		public string login { get; set; }
		public int userTypeId { get; set; }
		public string firstName { get; set; }
		public string lastName { get; set; }
		public string addressLine1 { get; set; }
		public string addressLine2 { get; set; }
		/// <summary>
		/// Nullable, unlike userId, so a user can lack a city id; city is kept as a separate
		/// string.
		/// </summary>
		public int? cityId { get; set; }
		public string city { get; set; }
		public string postcode { get; set; }
		public DateTime? dateOfBirth { get; set; }
		public string gender { get; set; }
		public string email { get; set; }
		public string mobilePhone { get; set; }
		public DateTime? lastChangedPassword { get; set; }
		public DateTime? changedPasswordAt { get; set; }
		public bool enabled { get; set; }
		public bool locked { get; set; }
		public bool allowContact { get; set; }
		public DateTime? allowContactDate { get; set; }
		/// <summary>
		/// Nullable bool, so an unset value stays null and is distinct from false.
		/// </summary>
		public bool? forcePasswordChange { get; set; }
		public string activateCode { get; set; }
		public bool activated { get; set; }
		public bool agreedTerms { get; set; }
		/// <summary>
		/// No list is created by default, so this stays null until assigned.
		/// </summary>
		public List<ApiUserContactMethod> contactMethods { get; set; }
		public int createdBy { get; set; }
		public int updatedBy { get; set; }
		public DateTime createdAt { get; set; }
		public DateTime updatedAt { get; set; }
	}

	/// <summary>
	/// Pairs a contact method id with whether it is enabled for the user.
	/// </summary>
	public class ApiUserContactMethod
	{
		public int contactMethodId { get; set; }
		public bool enabled { get; set; }
	}
}
