/*
 * Defines the nested parts of a payment session, each mapped to camel-case JSON names: the card
 * address, the primary account details, the 3-D Secure options and the payment metadata.
 */
using Newtonsoft.Json;

namespace Evvoto.Mobile.Core.Models {
	public class CardAddress {

		[JsonProperty("address1")]
		public string Address1 { get; set; }

		[JsonProperty("address2")]
		public string Address2 { get; set; }

		[JsonProperty("address3")]
		public string Address3 { get; set; }

		[JsonProperty("town")]
		public string Town { get; set; }

		[JsonProperty("postCode")]
		public string PostCode { get; set; }

		/// <summary>
		/// The country code is numeric, unlike the other address fields, so it serializes as a JSON
		/// number.
		/// </summary>
		[JsonProperty("countryCode")]
		public int CountryCode { get; set; }

		[JsonProperty("state")]
		public string State { get; set; }

		[JsonProperty("cardHolderName")]
		public string CardHolderName { get; set; }
	}

	public class PrimaryAccountDetails {

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("accountNumber")]
		public string AccountNumber { get; set; }

		/// <summary>
		/// Date of birth is a plain string, so its format is up to the caller.
		/// </summary>
		[JsonProperty("dateOfBirth")]
		public string DateOfBirth { get; set; }

		[JsonProperty("postCode")]
		public string PostCode { get; set; }
	}

	public class ThreeDSecure {

		/// <summary>
		/// Both 3-D Secure options are plain strings, and no values are enforced here.
		/// </summary>
		[JsonProperty("challengeRequestIndicator")]
		public string ChallengeRequestIndicator { get; set; }

		[JsonProperty("scaExemption")]
		public string ScaExemption { get; set; }
	}

	public class YourPaymentMetaData {

		[JsonProperty("internalLocationRef")]
		public string InternalLocationRef { get; set; }

		/// <summary>
		/// An int, so it is 0 when unset, while the location reference is text.
		/// </summary>
		[JsonProperty("internalId")]
		public int InternalId { get; set; }
	}
}
