/*
 * Returns a successful zero-amount payment result for a multiple-order checkout without any server
 * call, and uses the checkout id as the payment reference.
 */
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.Features
{
    /// <summary>
    /// Builds a local successful result for a free multiple-pay order.
    /// </summary>
    public class FeatureBasketMultiplePayFreeOrder : CancellableFeature, IFeatureBasketMultiplePayFreeOrder
    {
        public ApiOrderPayResult Execute(ApiMultipleOrderVerify verify)
        {
            // Date and transaction id come from two separate UtcNow reads, formatted as round-trip
            // text and as a tick count.
            return new ApiOrderPayResult
            {
                amount = System.Convert.ToDecimal(0),
                date = System.DateTime.UtcNow.ToString("o"),
                reason = "freeItem",
                result = "success",
                transactionId = System.DateTime.UtcNow.Ticks.ToString(),
                paymentReference = verify.checkoutId
            };
        }
    }
}
