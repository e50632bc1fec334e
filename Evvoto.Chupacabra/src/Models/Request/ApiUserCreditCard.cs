/*
 * Request body for storing a user's payment card, mapping PascalCase properties to camelCase JSON
 * names: token, last digits, type, default flag, consumer reference and token, plus optional
 * transaction details of receipt id, payment reference and decimal amount.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class PostUserCreditCard
    {
        [Newtonsoft.Json.JsonProperty("cardId")]
        public int CardId { get; set; }

        [Newtonsoft.Json.JsonProperty("userId")]
        public int UserId { get; set; }

        [Newtonsoft.Json.JsonProperty("cardToken")]
        public string CardToken { get; set; }

        [Newtonsoft.Json.JsonProperty("lastDigits")]
        public string LastDigits { get; set; }

        [Newtonsoft.Json.JsonProperty("cardType")]
        public string CardType { get; set; }

        /// <summary>
        /// Nullable, so a null default flag is distinct from false and is written as JSON null
        /// under default settings.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("isDefault")]
        public bool? IsDefault { get; set; }

        [Newtonsoft.Json.JsonProperty("consumerReference")]
        public string ConsumerReference { get; set; }

        [Newtonsoft.Json.JsonProperty("consumerToken")]
        public string ConsumerToken { get; set; }

        /// <summary>
        /// Nested object with no initializer, null unless set.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("transactionDetails")]
        public TransactionDetails TransactionDetails { get; set; }

    }

    public class TransactionDetails
    {
        [Newtonsoft.Json.JsonProperty("receiptId")]
        public string ReceiptId { get; set; }

        [Newtonsoft.Json.JsonProperty("paymentReference")]
        public string PaymentReference { get; set; }

        [Newtonsoft.Json.JsonProperty("amount")]
        public decimal Amount { get; set; }
    }
}
