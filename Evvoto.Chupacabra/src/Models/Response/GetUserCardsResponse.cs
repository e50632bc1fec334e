/*
 * Response listing a user's stored payment cards and inheriting from ChupacabraError; each
 * UserCard maps camelCase JSON to card id, user id, token, last digits, type, default flag, and
 * consumer reference and token.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evvoto.Chupacabra.Models.Response
{
    public class GetUserCardsResponse : ChupacabraError
    {
        public List<UserCard> UserCards { get; set; }
    }

    public class UserCard
    {
        [JsonProperty("cardId")]
        public int CardId { get; set; }

        [JsonProperty("userId")]
        public int UserId { get; set; }

        [JsonProperty("cardToken")]
        public string CardToken { get; set; }

        [JsonProperty("lastDigits")]
        public string LastDigits { get; set; }

        [JsonProperty("cardType")]
        public string CardType { get; set; }

        /// <summary>
        /// Non-nullable here, unlike PostUserCreditCard.IsDefault, so an absent flag reads false.
        /// </summary>
        [JsonProperty("isDefault")]
        public bool IsDefault { get; set; }

        [JsonProperty("consumerReference")]
        public string ConsumerReference { get; set; }

        [JsonProperty("consumerToken")]
        public string ConsumerToken { get; set; }
    }
}
