/*
 * Describes one delivery option at a site, whether it needs a number, and its order type.
 */
namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiDeliveryOptions
	{
		public int siteId { get; set; }
		public int deliveryOptionId { get; set; }
		public string deliveryOptionDescription { get; set; }
		public bool requireNumber { get; set; }
		public int orderTypeId { get; set; }
		public string orderTypeDesc { get; set; }
	}
}
