/*
 * Models a payment session serialized as JSON, with each property mapped to a camel-case name. It
 * carries the merchant and consumer references, amount and currency, card address, expiry,
 * pay-by-link and hide flags, redirect URLs and contact details. Nested objects hold the 3-D
 * Secure settings, the metadata and the primary account details.
 */
using System;

using Newtonsoft.Json;

namespace Evvoto.Mobile.Core.Models {

	public class PaymentSession {

		[JsonProperty("judoId")]
		public string JudoId { get; set; }

		[JsonProperty("yourConsumerReference")]
		public string YourConsumerReference { get; set; }

		[JsonProperty("yourPaymentReference")]
		public string YourPaymentReference { get; set; }

		/// <summary>
		/// The metadata holds an internal location reference and an id, and is defined with the
		/// other nested types.
		/// </summary>
		[JsonProperty("yourPaymentMetaData")]
		public YourPaymentMetaData YourPaymentMetaData { get; set; }

		[JsonProperty("currency")]
		public string Currency { get; set; }

		/// <summary>
		/// Decimal, so an amount such as 0.10 is held exactly.
		/// </summary>
		[JsonProperty("amount")]
		public decimal Amount { get; set; }

		[JsonProperty("cardAddress")]
		public CardAddress CardAddress { get; set; }

		/// <summary>
		/// Non-nullable DateTime, so an unset expiry is written as DateTime.MinValue rather than
		/// left out.
		/// </summary>
		[JsonProperty("expiryDate")]
		public DateTime ExpiryDate { get; set; }

		[JsonProperty("isPayByLink")]
		public bool IsPayByLink { get; set; }

		[JsonProperty("isJudoAccept")]
		public bool IsJudoAccept { get; set; }

		[JsonProperty("successUrl")]
		public string SuccessUrl { get; set; }

		[JsonProperty("cancelUrl")]
		public string CancelUrl { get; set; }

		[JsonProperty("emailAddress")]
		public string EmailAddress { get; set; }

		[JsonProperty("mobileNumber")]
		public string MobileNumber { get; set; }

		[JsonProperty("phoneCountryCode")]
		public string PhoneCountryCode { get; set; }

		[JsonProperty("threeDSecure")]
		public ThreeDSecure ThreeDSecure { get; set; }

		[JsonProperty("hideBillingInfo")]
		public bool HideBillingInfo { get; set; }

		[JsonProperty("hideReviewInfo")]
		public bool HideReviewInfo { get; set; }

		[JsonProperty("primaryAccountDetails")]
		public PrimaryAccountDetails PrimaryAccountDetails { get; set; }

	}

}
