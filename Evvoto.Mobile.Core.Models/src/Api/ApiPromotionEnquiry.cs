namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Discount a promotion gives on one basket product.
    /// </summary>
    public class ApiPromotionEnquiry
    {
        public int productId { get; set; }
        public decimal discountValue { get; set; }
    }
}
