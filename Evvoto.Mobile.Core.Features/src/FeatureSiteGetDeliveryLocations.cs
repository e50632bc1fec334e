/*
 * Returns the delivery locations through the cache service's GetOrFetchLatest under the fixed
 * CacheKeys.DeliveryLocations key with the "Session" tag, using the Chupacabra service's
 * GetDeliveryLocations as the fetch delegate. Neither the key nor the request depends on the user
 * or the site.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureSiteGetDeliveryLocations : CancellableFeature, IFeatureSiteGetDeliveryLocations
    {
        readonly ICacheService _cacheService;
        readonly IChupacabraService _chupacabraService;

        /// <summary>
        /// When null, both services default to the instances registered in Splat's Locator.Current.
        /// </summary>
        public FeatureSiteGetDeliveryLocations(ICacheService cacheService = null,
                                               IChupacabraService chupacabraService = null)
        {
            _cacheService = cacheService ?? Splat.Locator.Current.GetService<ICacheService>();
            _chupacabraService = chupacabraService ?? Splat.Locator.Current.GetService<IChupacabraService>();
        }

        public Task<IEnumerable<ApiDeliveryLocation>> Execute()
        {
            return _cacheService.GetOrFetchLatest<IEnumerable<ApiDeliveryLocation>>(CacheKeys.DeliveryLocations,
                                             () => _chupacabraService.GetDeliveryLocations(CancellationToken.Token),
                                             tag: "Session");
        }
    }
}
