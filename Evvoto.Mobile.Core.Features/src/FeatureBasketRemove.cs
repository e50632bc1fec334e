/*
 * Removes one item from the in-memory basket by key, then saves all remaining items as JSON in the
 * cache under the user-and-site key that FeatureBasketLoad reads.
 */
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using DynamicData;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureBasketRemove : IFeatureBasketRemove
    {
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureBasketRemove(ICacheService cacheService = null, IUserService userService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public void Execute(string id, SourceCache<BasketProduct, string> products)
        {
            // Removing first keeps the item out of the saved copy. An unknown id removes nothing,
            // but the cache is still rewritten.
            products.RemoveKey(id);
            _cacheService.Set(CacheKeys.Basket(_userService.UserId, _userService.SiteId), JsonConvert.SerializeObject(products.Items));
        }
    }
}
