/*
 * Holds payment configuration as a parent string plus one entry per location. Each entry gives the
 * location's id, its name and its own configuration string.
 */
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiPaymentConfiguration
	{
		public string parentPaymentConfiguration { get; set; }
		/// <summary>
		/// The array stays null unless it is filled, so callers must check it before iterating.
		/// </summary>
		public Locationpaymentconfiguration[] locationPaymentConfigurations { get; set; }
	}

	public class Locationpaymentconfiguration
	{
		public int locationId { get; set; }
		public string locationName { get; set; }
		public string paymentConfiguration { get; set; }
	}
}
