/*
 * Returns the enabled sites. It reads the site list through the cache service's GetOrFetchLatest
 * under CacheKeys.Sites with the "Session" tag, using GetSites as the fetch delegate.
 * FeatureSiteGetCurrent reads the same key with the same tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureSiteGetAll : CancellableFeature, IFeatureSiteGetAll
    {
        private readonly ICacheService _cacheService;
        private readonly IChupacabraService _chupacabraService;

        public FeatureSiteGetAll(ICacheService cacheService = null, IChupacabraService chupacabraService = null)
        {
            _cacheService = cacheService ?? Splat.Locator.Current.GetService<ICacheService>();
            _chupacabraService = chupacabraService ?? Splat.Locator.Current.GetService<IChupacabraService>();
        }

        public async Task<IEnumerable<ApiSite>> Execute()
        {
            var sites = await _cacheService.GetOrFetchLatest<IEnumerable<ApiSite>>(CacheKeys.Sites, () => _chupacabraService.GetSites(CancellationToken.Token), tag: "Session");
            // Where is deferred, so the enabled filter runs each time the caller enumerates the
            // result.
            return sites.Where(x => x.enabled);
        }
    }
}
