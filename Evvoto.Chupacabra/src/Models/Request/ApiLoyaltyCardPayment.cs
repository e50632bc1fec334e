/*
 * Card payment request for a user and channel; payment starts as an empty ApiPayment rather than
 * null.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class ApiLoyaltyCardPayment
    {
        public int userId { get; set; }

        public ApiPayment payment { get; set; } = new ApiPayment();

        public float amount { get; set; }

        public int channelId { get; set; }
    }
}
