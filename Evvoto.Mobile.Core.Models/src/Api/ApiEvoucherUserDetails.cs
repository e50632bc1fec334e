/*
 * Gives the user's view of one e-voucher in three parts under ApiEvoucherUserDetails: the voucher
 * itself, the card it is tied to, and the configuration of its voucher type with its group. The
 * parts mirror the admin types, but here unitPrice and cardId are not nullable.
 */
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
 public class ApiEvoucherUserDetails
	{
		public ApiEvoucherUser evoucher { get; set; }
		public ApiEvoucherUserCardDetails cardDetails { get; set; }
		public ApiEvoucherUserConfiguration configuration { get; set; }
	}

	public class ApiEvoucherUser
	{
		public int voucherId { get; set; }
		public string transactionRef { get; set; }
		public int statusTypeId { get; set; }
		public string statusTypeName { get; set; }
		public int deliveryOptionId { get; set; }
		public string deliveryOptionName { get; set; }
		public int deliveryOptionCharge { get; set; }
		public decimal amount { get; set; }
		/// <summary>
		/// unitPrice is non-nullable, so an absent value reads as 0, and a zero price cannot be
		/// told apart from a missing one.
		/// </summary>
		public decimal unitPrice { get; set; }
		public string message { get; set; }
		public ApiEvoucherUserPerson[] persons { get; set; }
		public string cardData { get; set; }
		/// <summary>
		/// cardId is an int, so a voucher without a card reads as 0. The same id appears as
		/// cardDetails.cardId.
		/// </summary>
		public int cardId { get; set; }
		public int cardTypeId { get; set; }
		public int nPeople { get; set; }
		public bool agreedTC { get; set; }
		public DateTime createdAt { get; set; }
		public DateTime updatedAt { get; set; }
	}

	public class ApiEvoucherUserCardDetails
	{
		public int cardId { get; set; }
		public string data { get; set; }
		public int cardTypeId { get; set; }
		/// <summary>
		/// expires is a plain DateTime with no offset, so its time zone depends on how the value
		/// was parsed.
		/// </summary>
		public DateTime expires { get; set; }
		public decimal amount { get; set; }
		public string securityCode { get; set; }
		public DateTime createdAt { get; set; }
	}

	public class ApiEvoucherUserConfiguration
	{
		public int cardTypeId { get; set; }
		public string code { get; set; }
		public string description { get; set; }
		public string longDescription { get; set; }
		public string additionalInfo { get; set; }
		public int nPeople { get; set; }
		public bool allowEditQty { get; set; }
		/// <summary>
		/// price is float beside the decimal unitPrice, so arithmetic mixing them needs an explicit
		/// cast.
		/// </summary>
		public float price { get; set; }
		public decimal unitPrice { get; set; }
		public string websiteImageUrl { get; set; }
		public string voucherDesignUrl { get; set; }
		public int validFor { get; set; }
		public DateTime startDate { get; set; }
		public DateTime endDate { get; set; }
		public bool isActive { get; set; }
		public int orderSequence { get; set; }
		public ApiEvoucherUserGroup group { get; set; }
	}

	public class ApiEvoucherUserGroup
	{
		public int voucherGroupId { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public bool displayTitle { get; set; }
		public int orderGroup { get; set; }
	}

	/// <summary>
	/// ApiEvoucherUserPerson declares no members, so entries in persons carry no data.
	/// </summary>
	public class ApiEvoucherUserPerson
	{
	}
}
