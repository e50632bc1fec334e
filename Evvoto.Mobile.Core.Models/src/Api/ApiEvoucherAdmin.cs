/*
 * Carries e-voucher data in admin form. ApiEvoucherAdmin holds one voucher with its people, card
 * link and timestamps. ApiEvoucherAdminConfiguration describes a voucher type with pricing,
 * validity and a group, and ApiEvoucherAdminCardDetails holds the card tied to a voucher. The
 * classes have only public get/set properties and no logic, so any check on values falls to the
 * code that fills or reads them.
 */
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiEvoucherAdmin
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
        /// unitPrice and cardId are nullable, so they stay null when unset. The other value fields
        /// fall back to 0, false or DateTime.MinValue instead.
        /// </summary>
        public decimal? unitPrice { get; set; }
        public string message { get; set; }
        /// <summary>
        /// ApiEvoucherAdminPerson declares no members, so each element carries no data of its own
        /// and only the array length tells how many entries there are.
        /// </summary>
        public ApiEvoucherAdminPerson[] persons { get; set; }
        public int? cardId { get; set; }
        public int cardTypeId { get; set; }
        public int nPeople { get; set; }
        public bool agreedTC { get; set; }
        public string cardData { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime updatedAt { get; set; }
    }

    public class ApiEvoucherAdminConfiguration
    {
        public int cardTypeId { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string longDescription { get; set; }
        public string additionalInfo { get; set; }
        public int nPeople { get; set; }
        public bool allowEditQty { get; set; }
        /// <summary>
        /// price is float while unitPrice is decimal?, so combining them needs an explicit cast
        /// such as (decimal)price. A float such as 0.1 is also not stored exactly.
        /// </summary>
        public float price { get; set; }
        public decimal? unitPrice { get; set; }
        public string websiteImageUrl { get; set; }
        public string voucherDesignUrl { get; set; }
        public int validFor { get; set; }
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public bool isActive { get; set; }
        public int orderSequence { get; set; }
        public ApiEvoucherGroup group { get; set; }
    }

    /// <summary>
    /// ApiEvoucherAdminGroup has the same five members as the group classes of the new and user
    /// voucher types.
    /// </summary>
    public class ApiEvoucherAdminGroup
    {
        public int voucherGroupId { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public bool displayTitle { get; set; }
        public int orderGroup { get; set; }
    }

    public class ApiEvoucherAdminCardDetails
    {
        /// <summary>
        /// cardId here is a plain int, so it reads 0 when absent, unlike the nullable cardId on
        /// ApiEvoucherAdmin.
        /// </summary>
        public int cardId { get; set; }
        public string data { get; set; }
        public int cardTypeId { get; set; }
        public DateTime expires { get; set; }
        public decimal amount { get; set; }
        public string securityCode { get; set; }
        public DateTime createdAt { get; set; }
    }

    public class ApiEvoucherAdminPerson
    {
    }

}
