using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.Features
{
    /// <summary>
    /// Declares the balance payment feature for multiple-pay orders.
    /// </summary>
    public class FeatureBasketMultiplePayBalanceOrder : CancellableFeature, IFeatureBasketMultiplePayBalanceOrder
    {
    }
}
