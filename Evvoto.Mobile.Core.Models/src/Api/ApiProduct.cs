using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Product of a menu entry; prepTime is in minutes.
    /// </summary>
    public class ApiProduct
    {
        public int productId { get; set; }
        public int productGroupId { get; set; }
        public string imageUrl { get; set; }
        public int prepTime { get; set; }
        public List<ApiProductOption> productOptions { get; set; }
    }

    /// <summary>
    /// Option offered with a product and the price it adds.
    /// </summary>
    public class ApiProductOption
    {
        public decimal priceChange { get; set; }
        public ApiOption Option { get; set; }
    }
}
