namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Confirmed order as returned by the order confirm call; ApiMultiplePaidOrder extends it for a
    /// batch of orders.
    /// </summary>
    public class ApiPaidOrder
    {
        public int orderId { get; set; }
        public int orderTypeId { get; set; }
        public decimal priceTotal { get; set; }
        public decimal totalDiscounts { get; set; }
    }
}
