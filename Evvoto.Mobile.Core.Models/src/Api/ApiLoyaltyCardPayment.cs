/*
 * Pairs a user's loyalty card payment amount and channel with the gateway's payment outcome, held
 * in ApiPayment.
 */
namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiLoyaltyCardPayment
    {
        public int userId { get; set; }
        public float amount { get; set; }
        public int channelId { get; set; }
        /// <summary>
        /// Payment is initialised to a new ApiPayment, so a fresh instance has a non-null Payment
        /// unless null is assigned later.
        /// </summary>
        public ApiPayment Payment { get; set; } = new ApiPayment();

    }

    public class ApiPayment
    {
        public string paymentId { get; set; }
        public string transactionId { get; set; }
        public string merchantId { get; set; }
        public string result { get; set; }
        public string reason { get; set; }
    }
}
