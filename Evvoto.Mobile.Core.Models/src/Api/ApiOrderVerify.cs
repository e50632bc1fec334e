namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Verified order before payment. Totals are decimal here, unlike ApiMultipleOrderVerify.
    /// </summary>
    public class ApiOrderVerify
    {
        public string checkoutId { get; set; }
        public decimal priceTotal { get; set; }
        public decimal totalDiscounts { get; set; }
    }
}
