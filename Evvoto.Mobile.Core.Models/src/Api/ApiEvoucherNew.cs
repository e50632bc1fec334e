/*
 * Describes a newly created e-voucher as a pair. ApiEvoucherNew links the voucher detail with the
 * configuration of its voucher type, and that configuration nests its group. The detail mirrors
 * the admin and user voucher shapes but has no unitPrice or cardData, and it keeps people in a
 * List rather than an array.
 */
using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiEvoucherNew
	{
		public ApiEvoucherNewDetail evoucher { get; set; }
		public ApiEvoucherNewConfiguration configuration { get; set; }
	}

	public class ApiEvoucherNewDetail
	{
		public int voucherId { get; set; }
		public string transactionRef { get; set; }
		public int statusTypeId { get; set; }
		public string statusTypeName { get; set; }
		public int deliveryOptionId { get; set; }
		public string deliveryOptionName { get; set; }
		public int deliveryOptionCharge { get; set; }
		/// <summary>
		/// amount is float here, unlike the decimal amount of the admin and user voucher types, so
		/// copying between them needs a cast and can lose exactness.
		/// </summary>
		public float amount { get; set; }
		public string message { get; set; }
		public List<ApiEvoucherNewPerson> persons { get; set; }
		/// <summary>
		/// cardId is typed object, so it takes any value, null included. Readers must test and
		/// convert it before using it as a number.
		/// </summary>
		public object cardId { get; set; }
		public int cardTypeId { get; set; }
		public int nPeople { get; set; }
		public bool agreedTC { get; set; }
		public DateTime createdAt { get; set; }
		public DateTime updatedAt { get; set; }
	}

	public class ApiEvoucherNewConfiguration
	{
		public int cardTypeId { get; set; }
		public string code { get; set; }
		public string description { get; set; }
		public string longDescription { get; set; }
		public string additionalInfo { get; set; }
		public int nPeople { get; set; }
		public bool allowEditQty { get; set; }
		public float price { get; set; }
		public string websiteImageUrl { get; set; }
		public string voucherDesignUrl { get; set; }
		public int validFor { get; set; }
		public DateTime startDate { get; set; }
		public DateTime endDate { get; set; }
		public bool isActive { get; set; }
		public int orderSequence { get; set; }
		public ApiEvoucherNewGroup group { get; set; }
	}

	public class ApiEvoucherNewGroup
	{
		public int voucherGroupId { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public bool displayTitle { get; set; }
		public int orderGroup { get; set; }
	}

	/// <summary>
	/// ApiEvoucherNewPerson declares no members, so entries in persons carry no data of their own.
	/// </summary>
	public class ApiEvoucherNewPerson
	{
	}
}
