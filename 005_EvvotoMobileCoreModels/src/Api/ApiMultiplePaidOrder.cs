using System;
using System.Collections.Generic;

using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Paid result for a batch of orders; unlike ApiOrder, orderPayments is a single object, not a
    /// list.
    /// </summary>
    public class ApiMultiplePaidOrder
    {
        public int orderId { get; set; }
        public int channelId { get; set; }
        public int siteId { get; set; }
        public int locationId { get; set; }
        public int orderTypeId { get; set; }
        public string email { get; set; }
        public DateTime orderDate { get; set; }
        public int currencyId { get; set; }
        public bool isTest { get; set; }
        /// <summary>
        /// Money values here are decimal, unlike the double totals in ApiMultipleOrderVerify.
        /// </summary>
        public decimal totalDiscounts { get; set; }
        public List<ApiPaidOrderLine> orderLines { get; set; }
        public int orderStatusId { get; set; }
        public decimal priceSubTotal { get; set; }
        public decimal totalPriceGBP { get; set; }
        public decimal priceTotal { get; set; }
        public decimal totalVat { get; set; }
        /// <summary>
        /// Null means the payload did not say whether VAT is included.
        /// </summary>
        public bool? vatIncluded { get; set; }
        public string token { get; set; }
        public int updatedBy { get; set; }
        public int createdBy { get; set; }
        public int tenantId { get; set; }
        public string orderTypeInfo { get; set; }
        public ApiPaidOrderPayment orderPayments { get; set; }
        /// <summary>
        /// Sub-orders that make up this paid batch.
        /// </summary>
        public List<ApiOrder> Orders { get; set; }
        public DateTime updatedAt { get; set; }
        public DateTime createdAt { get; set; }
    }
}
