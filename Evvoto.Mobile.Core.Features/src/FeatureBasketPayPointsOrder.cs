/*
 * Builds a successful pay result for a points payment locally, with no server call.
 */
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Interfaces;
using System;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureBasketPayPointsOrder : CancellableFeature, IFeatureBasketPayPointsOrder
    {
        /// <summary>
        /// The amount is the verified total as a decimal, not the hundredths-scaled PointsAmount
        /// that FeatureBasketPostPromotionTransaction sends.
        /// </summary>
        public ApiOrderPayResult Execute(ApiOrderVerify verify)
        {
            return new ApiOrderPayResult
            {
                amount = verify.priceTotal,
                date = System.DateTime.UtcNow.ToString("o"),
                reason = "Points Payment",
                result = "success",
                transactionId = System.DateTime.UtcNow.Ticks.ToString(),
                paymentReference = verify.checkoutId
            };
        }
    }
}
