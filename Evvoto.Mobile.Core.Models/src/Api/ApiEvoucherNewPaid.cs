/*
 * Records the outcome of paying for a voucher: the voucher's transactionRef, the gateway's payment
 * references, the amount, result and reason, and the card's type and last digits.
 */
namespace Evvoto.Mobile.Core.Models.Api
{
  public class ApiEvoucherNewPaid
	{
		public string transactionRef { get; set; }
		public string paymentId { get; set; }
		public string transactionPaymentRef { get; set; }
		public string merchantId { get; set; }
		public string paymentGateway { get; set; }
		public string paymentMethod { get; set; }
		public decimal amount { get; set; }
		public string result { get; set; }
		public string reason { get; set; }
		/// <summary>
		/// lastDigits is a string, so leading zeros survive, e.g. "0123" rather than 123.
		/// </summary>
		public string lastDigits { get; set; }
		public string cardType { get; set; }
		public string paidBy { get; set; }
	}
}
