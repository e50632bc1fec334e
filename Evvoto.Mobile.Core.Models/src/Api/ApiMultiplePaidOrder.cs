/*
 * Extends ApiPaidOrder with the fields of a multi-order payment: site, location, currency, lines,
 * totals, one payment record and the list of orders it covers. Money values in this type are
 * decimal.
 */
using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiMultiplePaidOrder : ApiPaidOrder
    {
        public int channelId { get; set; }
        public int siteId { get; set; }
        public int locationId { get; set; }
        public string email { get; set; }
        public DateTime orderDate { get; set; }
        public int currencyId { get; set; }
        public bool isTest { get; set; }
        public List<ApiOrderLine> orderLines { get; set; }
        public int orderStatusId { get; set; }
        public decimal priceSubTotal { get; set; }
        public decimal totalPriceGBP { get; set; }
        public decimal totalVat { get; set; }
        /// <summary>
        /// vatIncluded is nullable, so null means not stated rather than false.
        /// </summary>
        public bool? vatIncluded { get; set; }
        public string token { get; set; }
        public int updatedBy { get; set; }
        public int createdBy { get; set; }
        public int tenantId { get; set; }
        public string orderTypeInfo { get; set; }
        /// <summary>
        /// This is a single ApiOrderPayment here, whereas ApiOrder holds a list of payments.
        /// </summary>
        public ApiOrderPayment orderPayments { get; set; }
        /// <summary>
        /// Orders holds the separate orders paid together, each with its own lines and payments.
        /// </summary>
        public List<ApiOrder> Orders { get; set; }
        public DateTime updatedAt { get; set; }
        public DateTime createdAt { get; set; }
    }
}
