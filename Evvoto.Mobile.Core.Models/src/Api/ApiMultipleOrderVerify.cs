/*
 * Holds the combined totals for verifying several orders under one checkoutId, with each order's
 * own result in orders.
 */
using Evvoto.Mobile.Core.Models.Api;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiMultipleOrderVerify
    {
        public double priceTotal { get; set; }
        public double priceSubTotal { get; set; }
        public double totalVat { get; set; }
        /// <summary>
        /// totalDiscounts is a long, so it holds only whole numbers, while the other totals are
        /// double.
        /// </summary>
        public long totalDiscounts { get; set; }
        public List<ApiOrderVerify> orders { get; set; }
        public string checkoutId { get; set; }
    }
}
