/*
 * Promotion transaction body that extends the enquiry's card, channel, site, VAT type, order type
 * and product list with a total, a split of payment amounts, an order id, a card type id and a
 * points-only flag. GetPromotionProduct, declared here, is the line-item type used both by this
 * body and by GetPromotionEnquiryPost.
 */
using System.Collections.Generic;

namespace Evvoto.Chupacabra.Models.Request
{
    /// <summary>
    /// Get Promotion Transaction Post Request Model
    /// </summary>
    public class GetPromotionTransactionPost
    {
        [Newtonsoft.Json.JsonProperty("cardId")]
        public int CardId { get; set; }

        [Newtonsoft.Json.JsonProperty("channelId")]
        public int ChannelId { get; set; }

        [Newtonsoft.Json.JsonProperty("siteId")]
        public int SiteId { get; set; }

        [Newtonsoft.Json.JsonProperty("total")]
        public decimal Total { get; set; }

        [Newtonsoft.Json.JsonProperty("cashAmount")]
        public decimal CashAmount { get; set; }

        [Newtonsoft.Json.JsonProperty("cashlessAmount")]
        public decimal CashlessAmount { get; set; }

        [Newtonsoft.Json.JsonProperty("cardAmount")]
        public decimal CardAmount { get; set; }

        /// <summary>
        /// This field and OtherAmount are int while the other amounts are decimal, so fractional
        /// values cannot be carried in them.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("pointsAmount")]
        public int PointsAmount { get; set; }

        [Newtonsoft.Json.JsonProperty("otherAmount")]
        public int OtherAmount { get; set; }

        [Newtonsoft.Json.JsonProperty("vatTypeId")]
        public int VatTypeId { get; set; }

        [Newtonsoft.Json.JsonProperty("orderTypeId")]
        public int OrderTypeId { get; set; }

        [Newtonsoft.Json.JsonProperty("calculatePointsOnly")]
        public bool CalculatePointsOnly { get; set; }

        [Newtonsoft.Json.JsonProperty("orderId")]
        public int OrderId { get; set; }

        [Newtonsoft.Json.JsonProperty("cardTypeId")]
        public int CardTypeId { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("products")]
        public List<GetPromotionProduct> Products { get; set; } = new List<GetPromotionProduct>();
    }

    public class GetPromotionProduct
    {
        [Newtonsoft.Json.JsonProperty("productId")]
        public int ProductId { get; set; }

        [Newtonsoft.Json.JsonProperty("productDepartmentId")]
        public int ProductDepartmentId { get; set; }

        [Newtonsoft.Json.JsonProperty("productGroupId")]
        public int ProductGroupId { get; set; }

        [Newtonsoft.Json.JsonProperty("quantity")]
        public int Quantity { get; set; }

        [Newtonsoft.Json.JsonProperty("price")]
        public decimal Price { get; set; }

        /// <summary>
        /// Set independently of Quantity and Price; nothing here computes it from them, so the
        /// caller must keep the three consistent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("total")]
        public decimal Total { get; set; }

        /// <summary>
        /// Integer, unlike the decimal price and total.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("vat")]
        public int Vat { get; set; }
    }
}
