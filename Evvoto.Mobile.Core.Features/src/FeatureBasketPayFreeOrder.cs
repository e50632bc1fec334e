/*
 * Builds a successful pay result for a free order locally, with no server call.
 */
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Interfaces;
using System;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureBasketPayFreeOrder : CancellableFeature, IFeatureBasketPayFreeOrder
    {
        /// <summary>
        /// The amount is always zero, whatever the verified total says; the checkout id still
        /// becomes the payment reference.
        /// </summary>
        public ApiOrderPayResult Execute(ApiOrderVerify verify)
        {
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
