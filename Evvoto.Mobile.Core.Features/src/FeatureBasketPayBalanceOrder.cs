/*
 * Builds a successful pay result for a single-order balance payment locally, with no server call,
 * stamping the current UTC time and using its tick count as the transaction id.
 */
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Interfaces;
using System;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureBasketPayBalanceOrder : CancellableFeature, IFeatureBasketPayBalanceOrder
    {
        /// <summary>
        /// The checkout id becomes the payment reference.
        /// </summary>
        public ApiOrderPayResult Execute(ApiOrderVerify verify)
        {
            // The verified total is paid from the balance.
            return new ApiOrderPayResult
            {
                amount = verify.priceTotal,
                date = System.DateTime.UtcNow.ToString("o"),
                reason = "Balance Payment",
                result = "success",
                transactionId = System.DateTime.UtcNow.Ticks.ToString(),
                paymentReference = verify.checkoutId
            };
        }
    }
}
