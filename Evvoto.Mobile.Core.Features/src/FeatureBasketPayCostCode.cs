/*
 * Builds a successful pay result for a cost-code order locally, with no server call; it matches
 * the balance result except for its reason text.
 */
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Interfaces;
using System;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureBasketPayCostCode : CancellableFeature, IFeatureBasketPayCostCode
    {
        /// <summary>
        /// The amount is the verified total, unchanged.
        /// </summary>
        public ApiOrderPayResult Execute(ApiOrderVerify verify)
        {
            return new ApiOrderPayResult
            {
                amount = verify.priceTotal,
                date = System.DateTime.UtcNow.ToString("o"),
                reason = "Cost code",
                result = "success",
                transactionId = System.DateTime.UtcNow.Ticks.ToString(),
                paymentReference = verify.checkoutId
            };
        }
    }
}
