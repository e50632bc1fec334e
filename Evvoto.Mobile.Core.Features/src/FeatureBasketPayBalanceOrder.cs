using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Interfaces;
using System;

namespace Evvoto.Mobile.Core.Features
{
    /// <summary>
    /// Builds a local successful result for a balance payment without calling the server.
    /// </summary>
    public class FeatureBasketPayBalanceOrder : CancellableFeature, IFeatureBasketPayBalanceOrder
    {
        public ApiOrderPayResult Execute(ApiOrderVerify verify)
        {
            // Amount is always zero and the reason reads "freeItem", matching the free-order
            // result field for field.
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
