/*
 * Loads the saved basket for the current user and site from the cache, keyed by user id and site
 * id together so each pair keeps its own basket.
 */
using System.Collections.Generic;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureBasketLoad : IFeatureBasketLoad
    {
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureBasketLoad(ICacheService cacheService = null, IUserService userService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        /// <summary>
        /// Reads the same key that FeatureBasketRemove rewrites after every removal.
        /// </summary>
        public IEnumerable<BasketProduct> Execute()
        {
            return _cacheService.Get<IEnumerable<BasketProduct>>(CacheKeys.Basket(_userService.UserId, _userService.SiteId));
        }
    }
}
