using Evvoto.Mobile.Core.Models.Api;
using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Full order record. Many fields are typed as object so that null or any JSON type
    /// deserializes; read them only after checking their runtime type.
    /// </summary>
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
        public decimal priceTotal { get; set; }
        public decimal priceSubTotal { get; set; }
        public Object totalWeight { get; set; }
        public Nullable<bool> vatIncluded { get; set; }
        /// <summary>
        /// totalVat is a nullable float, while totalPriceGBP and totalDiscounts are decimal, so
        /// mixing them in arithmetic needs explicit conversion.
        /// </summary>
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
        /// <summary>
        /// Print state fields are nullable, so an order that was never printed reads as null rather
        /// than false.
        /// </summary>
        public Nullable<bool> printed { get; set; }
        public Nullable<int> printedBy { get; set; }
        public Nullable<DateTime> printedAt { get; set; }
        public object vatTypeId { get; set; }
        public System.DateTime createdAt { get; set; }
        public System.DateTime updatedAt { get; set; }
        /// <summary>
        /// These member names differ from their JSON keys in case or wording, so they bind only if
        /// the serializer matches them.
        /// </summary>
        public ApiOrderUser ApiOrderUser { get; set; }
        public List<ApiOrderLine> orderLines { get; set; }
        public ApiOrderStatus orderStatus { get; set; }
        public ApiOrderSite ApiOrderSite { get; set; }
        /// <summary>
        /// A list here, whereas ApiMultiplePaidOrder holds a single payment object.
        /// </summary>
        public List<ApiOrderPayment> orderPayments { get; set; }
        /// <summary>
        /// A single object despite the plural name, so a JSON array under this key fails
        /// deserialization.
        /// </summary>
        public ApiOrderRewardTransaction OrderRewardTransactions { get; set; }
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

    public class ApiOrderSite
    {
        public int siteId { get; set; }
        public int tenantId { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string postCode { get; set; }
        public string telephone { get; set; }
        public bool enabled { get; set; }
        public int locationId { get; set; }
        /// <summary>
        /// Coordinates are int here but nullable float in ApiLocation, so any fractional part sent
        /// by the service cannot be held.
        /// </summary>
        public int latitude { get; set; }
        public int longitude { get; set; }
        public string detail { get; set; }
        public string imageUrl { get; set; }
        public bool collection { get; set; }
        public bool delivery { get; set; }
        public int createdBy { get; set; }
        public int updatedBy { get; set; }
        public System.DateTime createdAt { get; set; }
        public System.DateTime updatedAt { get; set; }
    }

    public class ApiOrderRewardTransaction
    {
        public int rewardTransactionId { get; set; }
        public string reference { get; set; }
        public int locationId { get; set; }
        public int siteId { get; set; }
        public int channelId { get; set; }
        public object deviceId { get; set; }
        public int userId { get; set; }
        public int cardId { get; set; }
        public object cardTypeId { get; set; }
        public int orderId { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        /// <summary>
        /// totalAmount is float while totalVat and totalDiscount are decimal.
        /// </summary>
        public float totalAmount { get; set; }
        public decimal totalVat { get; set; }
        public decimal totalDiscount { get; set; }
        public int totalPointsEarned { get; set; }
        public int totalPointsRedeemed { get; set; }
        public int totalQty { get; set; }
        public int createdBy { get; set; }
        public int updatedBy { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime updatedAt { get; set; }
    }
}
