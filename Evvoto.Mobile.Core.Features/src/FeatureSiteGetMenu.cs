/*
 * Returns a site's menu list as the cache service gives it, with no reshaping. The cache key comes
 * from the current site id. The fetch delegate loads the menu from the service with this feature's
 * cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureSiteGetMenu : CancellableFeature, IFeatureSiteGetMenu
    {
        private readonly ICacheService _cacheService;
        private readonly IChupacabraService _chupacabraService;
        private readonly IUserService _userService;

        public FeatureSiteGetMenu(ICacheService cacheService = null, IChupacabraService chupacabraService = null, IUserService userService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        /// <summary>
        /// Not async: the cache service's task is returned directly, so its exceptions surface when
        /// the caller awaits it.
        /// </summary>
        public Task<List<ApiMenu>> Execute(DateTime time = new DateTime())
        {
            return _cacheService.GetOrFetchLatest<List<ApiMenu>>(CacheKeys.SiteMenu(_userService.SiteId),
                () => _chupacabraService.GetMenu(_userService.SiteId, CancellationToken.Token));
        }
    }
}
