/*
 * Describes a delivery location with its minimum and automatic charges as decimals and an array of
 * sites, each an id and a name.
 */
namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiDeliveryLocation
	{
		public int deliveryLocationId { get; set; }
		public string deliveryLocationName { get; set; }
		public decimal minimumCharge { get; set; }
		public decimal automaticCharge { get; set; }
		public ApiDeliveryLocationSite[] sites { get; set; }
	}

	public class ApiDeliveryLocationSite
	{
		public int siteId { get; set; }
		public string siteName { get; set; }
	}
}
