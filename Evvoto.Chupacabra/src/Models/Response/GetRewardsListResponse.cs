/*
 * Response holding an array of rewards, each with an id, a description, a customer description and
 * an image URL, read from camelCase JSON.
 */
namespace Evvoto.Chupacabra.Models.Response
{
    /// <summary>
    /// Get Rewards list response model.
    /// </summary>
    public class GetRewardsListResponse
    {
        /// <summary>
        /// No JsonProperty, so Newtonsoft matches it by name, ignoring case.
        /// </summary>
        public RewardResponse[] Rewards { get; set; }
    }

    public class RewardResponse
    {
        [Newtonsoft.Json.JsonProperty("rewardId")]
        public int RewardId { get; set; }

        [Newtonsoft.Json.JsonProperty("description")]
        public string Description { get; set; }

        [Newtonsoft.Json.JsonProperty("customerDescription")]
        public string CustomerDescription { get; set; }

        [Newtonsoft.Json.JsonProperty("imageUrl")]
        public string ImageUrl { get; set; }
    }
}
