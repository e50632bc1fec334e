/*
 * Describes one option chosen on an order line, with its price, VAT and audit fields. It is linked
 * to its line by orderLineId.
 */
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiOrderLineOption
    {
        public string orderLineOptionId { get; set; }
        public string orderLineId { get; set; }
        public int productOptionId { get; set; }
        public string shortDescription { get; set; }
        /// <summary>
        /// qty is decimal?, so it can be fractional or null, unlike ApiOrderLine.qty, which is an
        /// int.
        /// </summary>
        public Nullable<decimal> qty { get; set; }
        public decimal price { get; set; }
        public decimal vat { get; set; }
        public bool vatable { get; set; }
        public Nullable<decimal> netPrice { get; set; }
        /// <summary>
        /// createdBy and updatedBy are nullable here, unlike the int audit ids on ApiOrderLine.
        /// </summary>
        public Nullable<int> createdBy { get; set; }
        public Nullable<int> updatedBy { get; set; }
        public System.DateTime createdAt { get; set; }
        public System.DateTime updatedAt { get; set; }
    }
}
