/*
 * Describes one nutrient of a product, with low and medium values and amounts per portion and per
 * 100 g. Newtonsoft's JsonProperty maps each PascalCase property to its camelCase JSON key.
 */
using System;

using Newtonsoft.Json;

namespace Evvoto.Mobile.Core.Models.Api
{
  public class ApiNutrition
	{
		[JsonProperty("productId")]
		public int ProductId { get; set; }

		[JsonProperty("nutritionId")]
		public int NutritionId { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("low")]
		public double Low { get; set; }

		[JsonProperty("medium")]
		public double Medium { get; set; }

		/// <summary>
		/// ValuePerPortion is null when no amount is given, unlike Low and Medium, which read 0.
		/// </summary>
		[JsonProperty("valuePerPortion")]
		public double? ValuePerPortion { get; set; }

		[JsonProperty("valuePer100g")]
		public double? ValuePer100G { get; set; }

		[JsonProperty("createdBy")]
		public int CreatedBy { get; set; }

		[JsonProperty("updatedBy")]
		public int UpdatedBy { get; set; }

		/// <summary>
		/// DateTimeOffset keeps the UTC offset that comes with the time.
		/// </summary>
		[JsonProperty("createdAt")]
		public DateTimeOffset CreatedAt { get; set; }

		[JsonProperty("updatedAt")]
		public DateTimeOffset UpdatedAt { get; set; }
	}
}
