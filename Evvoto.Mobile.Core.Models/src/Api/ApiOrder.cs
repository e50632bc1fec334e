/*
 * Models a placed order with its status, site, user, lines, payments, reward transaction and audit
 * fields. ApiOrderStatus names one status with its audit fields, and ApiOrderUser has no members.
 * Many fields are typed Object, so they accept any value and must be checked and converted before
 * use.
 */
using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiOrder
    {
        public int orderId { get; set; }
        public string token { get; set; }
        public System.DateTime orderDate { get; set; }
        public int orderStatusId { get; set; }
        public int channelId { get; set; }
        public int locationId { get; set; }
        public Object locationName { get; set; }
        public int siteId { get; set; }
        public Object siteName { get; set; }
        public Object deviceId { get; set; }
        public int orderTypeId { get; set; }
        public string orderTypeInfo { get; set; }
        public string specialInstructions { get; set; }
        public string email { get; set; }
        public int currencyId { get; set; }
        public Object exchangeRate { get; set; }
        /// <summary>
        /// The money totals are decimal, but totalVat is float?, so adding VAT to priceSubTotal
        /// needs a null check and a cast such as (decimal)totalVat.Value.
        /// </summary>
        public decimal priceTotal { get; set; }
        public decimal priceSubTotal { get; set; }
        public Object totalWeight { get; set; }
        /// <summary>
        /// vatIncluded, printed, printedBy and printedAt are nullable, so null means not given
        /// rather than false, 0 or DateTime.MinValue.
        /// </summary>
        public Nullable<bool> vatIncluded { get; set; }
        public Nullable<float> totalVat { get; set; }
        public decimal totalDiscounts { get; set; }
        public decimal totalPriceGBP { get; set; }
        public Object totalRefunds { get; set; }
        public Object tags { get; set; }
        public bool isTest { get; set; }
        public int createdBy { get; set; }
        public int updatedBy { get; set; }
        public Object checkoutAt { get; set; }
        public Object confirmedAt { get; set; }
        public Object confirmedBy { get; set; }
        public Object cancelledAt { get; set; }
        public Object cancelledBy { get; set; }
        public Object cancelReason { get; set; }
        public Object browserIp { get; set; }
        public Nullable<bool> printed { get; set; }
        public Nullable<int> printedBy { get; set; }
        public Nullable<DateTime> printedAt { get; set; }
        public object vatTypeId { get; set; }
        public System.DateTime createdAt { get; set; }
        public System.DateTime updatedAt { get; set; }
        public ApiOrderUser ApiOrderUser { get; set; }
        public List<ApiOrderLine> orderLines { get; set; }
        public ApiOrderStatus orderStatus { get; set; }
        public ApiSite ApiOrderSite { get; set; }
        /// <summary>
        /// orderPayments is a list, so one order can hold several payment records, each with its
        /// own result and reason.
        /// </summary>
        public List<ApiOrderPayment> orderPayments { get; set; }
        /// <summary>
        /// OrderRewardTransactions holds one ApiRewardTransaction, not a collection.
        /// </summary>
        public ApiRewardTransaction OrderRewardTransactions { get; set; }
    }

    public class ApiOrderStatus
    {
        public int orderStatusId { get; set; }
        public string description { get; set; }
        public int createdBy { get; set; }
        public int updatedBy { get; set; }
        public System.DateTime createdAt { get; set; }
        public System.DateTime updatedAt { get; set; }
    }

    /// <summary>
    /// ApiOrderUser declares no members, so ApiOrder.ApiOrderUser carries no user data.
    /// </summary>
    public class ApiOrderUser
    {
    }
}
