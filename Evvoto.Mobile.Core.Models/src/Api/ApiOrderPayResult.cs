namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Outcome of a payment, built on the device and sent with the order or top-up; date is an
    /// ISO 8601 string.
    /// </summary>
    public class ApiOrderPayResult
    {
        public decimal amount { get; set; }
        public string date { get; set; }
        public string reason { get; set; }
        public string result { get; set; }
        public string transactionId { get; set; }
        public string paymentReference { get; set; }
    }
}
