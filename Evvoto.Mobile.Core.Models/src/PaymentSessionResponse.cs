/*
 * Holds the post URL and reference for a payment session.
 */
using Newtonsoft.Json;

namespace Evvoto.Mobile.Core.Models
{
	public class PaymentSessionResponse {

		[JsonProperty("postUrl")]
		public string PostUrl { get; set; }

		[JsonProperty("reference")]
		public string Reference { get; set; }
		
	}
}
