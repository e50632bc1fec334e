namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// priceChange is the amount an option adds to or takes off a product price.
    /// </summary>
    public class ApiOption
	{
		public int optionId { get; set; }
		public int optionGroupId { get; set; }
		public string description { get; set; }
		public decimal priceChange { get; set; }
		public ApiProductOptionGroup OptionGroup { get; set; }
	}

	/// <summary>
	/// Group of options of a product; the quantity limits are nullable.
	/// </summary>
	public class ApiProductOptionGroup
	{
		public int optionGroupId { get; set; }
		public string description { get; set; }
		public bool allowMultipleQuantities { get; set; }
		public int? minimumQuantity { get; set; }
		public int? maximumQuantity { get; set; }
	}
}
