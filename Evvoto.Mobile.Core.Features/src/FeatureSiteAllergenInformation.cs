/*
 * Returns the allergen list for the whole site through the cache service's GetOrFetchLatest under
 * the single CacheKeys.SiteAllergen key, fetching with the Chupacabra service's
 * GetAllAllergenInformation. The key takes no site or user id, so every caller shares one entry.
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
    public class FeatureSiteAllergenInformation : CancellableFeature, IFeatureSiteAllergenInformation
    {
        readonly IChupacabraService _chupacabraService;
        readonly ICacheService _cacheService;

        public FeatureSiteAllergenInformation(IChupacabraService chupacabraService = null,
                                          ICacheService cacheService = null)
        {
            _chupacabraService = chupacabraService ?? Splat.Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Splat.Locator.Current.GetService<ICacheService>();
        }

        public Task<List<AllergenItem>> Execute()
        {
            // The delegate's server request uses the token inherited from CancellableFeature.
            return _cacheService.GetOrFetchLatest<List<AllergenItem>>(CacheKeys.SiteAllergen,
                                                  () => _chupacabraService.GetAllAllergenInformation(
                                                      CancellationToken.Token));
        }
    }
}
