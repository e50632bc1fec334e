/*
 * Pairs a cost centre id with its code, each mapped to an explicit JSON name.
 */
using Newtonsoft.Json;

namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiCostCentreCode
	{
		[JsonProperty("costCentreId")]
		public int CostCentreId { get; set; }
		[JsonProperty("costCentreCode")]
		public string CostCentreCode { get; set; }
	}
}
