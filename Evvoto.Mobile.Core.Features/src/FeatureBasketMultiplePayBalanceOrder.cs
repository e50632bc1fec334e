using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.Features
{
    /// <summary>
    /// Builds a local successful result for a balance payment of multiple orders without calling
    /// the server. As in the single-order balance result, the amount is the verified total.
    /// </summary>
    public class FeatureBasketMultiplePayBalanceOrder : CancellableFeature, IFeatureBasketMultiplePayBalanceOrder
    {
        public ApiOrderPayResult Execute(ApiMultipleOrderVerify verify)
        {
            return new ApiOrderPayResult
            {
                amount = System.Convert.ToDecimal(verify.priceTotal),
                date = System.DateTime.UtcNow.ToString("o"),
                reason = "Balance Payment",
                result = "success",
                transactionId = System.DateTime.UtcNow.Ticks.ToString(),
                paymentReference = verify.checkoutId
            };
        }
    }
}
