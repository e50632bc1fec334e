/*
 * Holds a consumer token with a reference for the consumer.
 */
namespace Evvoto.Mobile.Core.Models
{
	public class Consumer {

		public string consumerToken { get; set; }

		public string yourConsumerReference { get; set; }

	}
}
