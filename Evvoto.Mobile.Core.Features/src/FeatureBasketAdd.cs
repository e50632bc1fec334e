/*
 * Adds a product to the in-memory basket and then saves the whole basket as JSON in the cache
 * under a key built from the current user and site.
 */
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using DynamicData;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureBasketAdd : IFeatureBasketAdd
	{
		readonly IUserService _userService;
		readonly ICacheService _cacheService;
		public FeatureBasketAdd(IUserService userService = null, ICacheService cacheService = null)
		{
			_userService = userService ?? Locator.Current.GetService<IUserService>();
			_cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
		}
		public void Execute(BasketProduct product, SourceCache<BasketProduct, string> products)
		{
			// AddOrUpdate replaces any existing item that has the same key, so adding the same
			// product again overwrites it instead of duplicating it.
			products.AddOrUpdate(product);
			// The full item set is serialized after each add, so the cached copy always matches
			// the basket as it stands after this change.
			_cacheService.Set(CacheKeys.Basket(_userService.UserId, _userService.SiteId), JsonConvert.SerializeObject(products.Items));
		}
	}
}
