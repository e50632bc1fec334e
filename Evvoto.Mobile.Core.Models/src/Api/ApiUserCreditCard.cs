using System;

namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Saved payment card of a user, as cached and as returned by the API; receiptId,
    /// paymentReference and amount describe the payment that verified the card.
    /// </summary>
    public class ApiUserCreditCard
    {
        public int cardId { get; set; }
        public int userId { get; set; }
        public string cardToken { get; set; }
        public string lastDigits { get; set; }
        public string cardType { get; set; }
        public bool isDefault { get; set; }
        public string consumerReference { get; set; }
        public string consumerToken { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime updatedAt { get; set; }
        public long? receiptId { get; set; }
        public string paymentReference { get; set; }
        public decimal amount { get; set; }
    }
}
