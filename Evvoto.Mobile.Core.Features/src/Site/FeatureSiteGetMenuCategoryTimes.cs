/*
 * Loads the opening times for one menu category. Results are cached per category because the key
 * is built from the id, so categories 3 and 4 are stored apart. The remote fetch runs only when
 * the cache service invokes the delegate, using the base class's cancellation token.
 */
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Splat;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.Features.Site
{
    public class FeatureSiteGetMenuCategoryTimes : CancellableFeature, IFeatureSiteGetMenuCategoryTimes 
    {
        private readonly ICacheService _cacheService;
        private readonly IChupacabraService _chupacabraService;

        public FeatureSiteGetMenuCategoryTimes(
            ICacheService cacheService = null, 
            IChupacabraService chupacabraService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }
        
        public Task<List<ApiMenuCategoryTime>> Execute(int menuCategoryId)
        {
            // Unlike the other cached features, this call also passes null and "Session" to
            // GetOrFetchLatest; what they change is decided inside the cache service.
            return _cacheService.GetOrFetchLatest<List<ApiMenuCategoryTime>>(
                CacheKeys.MenuCategoryTimes(menuCategoryId),
                () => _chupacabraService.GetMenuCategoryTimes(menuCategoryId, CancellationToken.Token),
                null,
                "Session");
        }
    }
}
