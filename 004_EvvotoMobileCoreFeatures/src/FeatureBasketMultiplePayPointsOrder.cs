using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Features
{
    /// <summary>
    /// Declares the points payment feature for multiple-pay orders.
    /// </summary>
    public class FeatureBasketMultiplePayPointsOrder : CancellableFeature, IFeatureBasketMultiplePayPointsOrder
    {
    }
}
