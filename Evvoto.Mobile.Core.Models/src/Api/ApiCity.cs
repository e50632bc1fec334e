/*
 * Pairs a city id with its name.
 */
namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiCity
	{
		public int cityId { get; set; }
		public string cityName { get; set; }
	}
}
