/*
 * Returns a successful points payment result for a multiple-order checkout without a server call,
 * using the verified total as the amount and the checkout id as the reference.
 */
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Features
{
    /// <summary>
    /// Builds a local successful result for a points payment of multiple orders.
    /// </summary>
    public class FeatureBasketMultiplePayPointsOrder : CancellableFeature, IFeatureBasketMultiplePayPointsOrder
    {
        public ApiOrderPayResult Execute(ApiMultipleOrderVerify verify)
        {
            // The verified total goes through Convert.ToDecimal because the result's amount is a
            // decimal.
            return new ApiOrderPayResult
            {
                amount = System.Convert.ToDecimal(verify.priceTotal),
                date = System.DateTime.UtcNow.ToString("o"),
                reason = "Points Payment",
                result = "success",
                transactionId = System.DateTime.UtcNow.Ticks.ToString(),
                paymentReference = verify.checkoutId
            };
        }
    }
}
