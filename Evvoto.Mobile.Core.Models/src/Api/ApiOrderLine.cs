/*
 * Describes one line of an order: product, quantity, price, VAT and discount, plus its nested
 * options and timestamps.
 */
using Evvoto.Mobile.Core.Models.Api;
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiOrderLine
    {
        /// <summary>
        /// orderLineId is a string while orderId is an int. ApiOrderLineOption.orderLineId is also
        /// a string, so options match their line by text.
        /// </summary>
        public string orderLineId { get; set; }
        public int orderId { get; set; }
        public int productId { get; set; }
        public string shortDescription { get; set; }
        /// <summary>
        /// productGroupId, productGroupDescription, cost, completedAt and cancelledAt are typed
        /// object and need converting before use.
        /// </summary>
        public object productGroupId { get; set; }
        public object productGroupDescription { get; set; }
        public int qty { get; set; }
        public object cost { get; set; }
        public decimal price { get; set; }
        public decimal vat { get; set; }
        public decimal discount { get; set; }
        public bool vatable { get; set; }
        /// <summary>
        /// netPrice and vatPercent are nullable and stay null when not given.
        /// </summary>
        public Nullable<decimal> netPrice { get; set; }
        public Nullable<decimal> vatPercent { get; set; }
        public Nullable<int> orderLineStatusId { get; set; }
        public int createdBy { get; set; }
        public int updatedBy { get; set; }
        public object completedAt { get; set; }
        public object cancelledAt { get; set; }
        public System.DateTime createdAt { get; set; }
        public System.DateTime updatedAt { get; set; }
        public ApiOrderLineOption[] orderLineOptions { get; set; }
    }
}
