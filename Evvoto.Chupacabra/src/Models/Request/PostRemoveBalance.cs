/*
 * Request to remove a decimal amount from a user's balance, with a reason, a code, and channel and
 * site ids.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class PostRemoveBalance
    {
        public int userId { get; set; }

        public decimal amount { get; set; }

        public string reason { get; set; }

        public int channelId { get; set; }

        public int siteId { get; set; }

        public string code { get; set; }
    }
}
