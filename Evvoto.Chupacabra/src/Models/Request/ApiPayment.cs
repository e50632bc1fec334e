/*
 * Payment, transaction and merchant ids with result and reason; ApiOrderPayment inherits these,
 * and ApiLoyaltyCardPayment holds one.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class ApiPayment
    {
        public string paymentId { get; set; }

        public string transactionId { get; set; }

        public string merchantId { get; set; }

        public string result { get; set; }

        public string reason { get; set; }
    }
}
