/*
 * Returns the full nutrition list through the cache service's GetOrFetchLatest under the shared
 * CacheKeys.SiteNutrition key, with the Chupacabra service's GetAllNutritionInformation as the
 * fetch delegate. Execute does not read the site service, so the key and the request are the same
 * whichever site is current.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Product;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureSiteNutritionInformation : CancellableFeature, IFeatureSiteNutritionInformation
    {
        readonly IChupacabraService _chupacabraService;
        readonly ICacheService _cacheService;
        readonly ISiteService _siteService;

        /// <summary>
        /// Each null argument is resolved from Splat's Locator.Current.
        /// </summary>
        public FeatureSiteNutritionInformation(IChupacabraService chupacabraService = null,
                                               ICacheService cacheService = null,
                                               ISiteService siteService = null)
        {
            _chupacabraService = chupacabraService ?? Splat.Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Splat.Locator.Current.GetService<ICacheService>();
            _siteService = siteService ?? Splat.Locator.Current.GetService<ISiteService>();
        }

        public Task<List<NutritionItem>> Execute()
        {
            // The fetch delegate passes the token inherited from CancellableFeature to the server
            // call.
            return _cacheService.GetOrFetchLatest<List<NutritionItem>>(CacheKeys.SiteNutrition,
                                                  () => _chupacabraService.GetAllNutritionInformation(
                                                      CancellationToken.Token));
        }
    }
}
