using Evvoto.Mobile.Core.Models.Api;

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
}
