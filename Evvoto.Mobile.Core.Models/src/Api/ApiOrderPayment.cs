/*
 * Records one payment against an order, linked by orderId. It holds the gateway's ids, the method,
 * amount, result and reason, and the card's type and last digits.
 */
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiOrderPayment
    {
        public int orderPaymentId { get; set; }
        public string paymentId { get; set; }
        public string transactionId { get; set; }
        public string paymentGateway { get; set; }
        public string paymentMethod { get; set; }
        public string merchantId { get; set; }
        public int orderId { get; set; }
        public System.DateTime date { get; set; }
        public decimal amount { get; set; }
        public string result { get; set; }
        public string reason { get; set; }
        public string paidBy { get; set; }
        /// <summary>
        /// lastDigits is a string, so leading zeros survive, e.g. "0123" rather than 123.
        /// </summary>
        public string lastDigits { get; set; }
        public string cardType { get; set; }
        public System.DateTime createdAt { get; set; }
        public System.DateTime updatedAt { get; set; }
    }
}
