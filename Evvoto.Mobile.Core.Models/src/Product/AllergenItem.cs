/*
 * Describes one allergen by id and description, with creator and updater ids and timestamps,
 * mapped from camel-case JSON names; ids are longs and times keep their offsets.
 */
using Newtonsoft.Json;
using System;

namespace Evvoto.Mobile.Core.Models.Product
{
	public class AllergenItem
	{
		[JsonProperty("allergenId")]
		public long AllergenId { get; set; }
		[JsonProperty("description")]
		public string Description { get; set; }
		[JsonProperty("createdBy")]
		public long CreatedBy { get; set; }
		[JsonProperty("updatedBy")]
		public long UpdatedBy { get; set; }
		[JsonProperty("createdAt")]
		public DateTimeOffset CreatedAt { get; set; }
		[JsonProperty("updatedAt")]
		public DateTimeOffset UpdatedAt { get; set; }
	}
}
