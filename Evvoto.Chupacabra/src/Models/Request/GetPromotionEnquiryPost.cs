/*
 * Promotion enquiry body naming card, channel, site, VAT type and order type by integer id, plus
 * the products to check, each a GetPromotionProduct from the transaction request file.
 */
using System.Collections.Generic;

namespace Evvoto.Chupacabra.Models.Request
{
    /// <summary>
    /// Get Promotion Enquiry Post Request Model
    /// </summary>
    public class GetPromotionEnquiryPost
    {
        [Newtonsoft.Json.JsonProperty("cardId")]
        public int CardId { get; set; }

        [Newtonsoft.Json.JsonProperty("channelId")]
        public int ChannelId { get; set; }

        [Newtonsoft.Json.JsonProperty("siteId")]
        public int SiteId { get; set; }

        [Newtonsoft.Json.JsonProperty("vatTypeId")]
        public int VatTypeId { get; set; }

        [Newtonsoft.Json.JsonProperty("orderTypeId")]
        public int OrderTypeId { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add products without creating it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("products")]
        public List<GetPromotionProduct> Products { get; set; } = new List<GetPromotionProduct>();
    }
}
