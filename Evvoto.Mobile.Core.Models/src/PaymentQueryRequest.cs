/*
 * Groups what a payment query needs: the operation type, a Judo id and API token, and payment
 * details such as amount, currency, references, session, card token and receipt id.
 */
using Evvoto.Mobile.Core.Enums;
using System;

namespace Evvoto.Mobile.Core.Models {

	public class PaymentQueryRequest {
		public OperationType OperationType { get; set; }
		public JudoQueryDetails JudoDetails { get; set; }
		public PaymentQueryDetails PaymentDetails { get; set; }
	}

	public class JudoQueryDetails {
		public string JudoId { get; set; }
		public string ApiToken { get; set; }
	}

	public class PaymentQueryDetails {
		public decimal Amount { get; set; }
		public string Currency { get; set; }
		public string YourConsumerReference { get; set; }
		public string YourPaymentReference { get; set; }
		public string PaymentSession { get; set; }
		public string CardToken { get; set; }
		/// <summary>
		/// Nullable, so a query can carry no receipt id.
		/// </summary>
		public long? ReceiptId { get; set; }
		public string ConsumerToken { get; set; }
		/// <summary>
		/// Non-nullable, so an unset registration time holds DateTime.MinValue.
		/// </summary>
		public DateTime CardRegistered { get; set; }

	}

}
