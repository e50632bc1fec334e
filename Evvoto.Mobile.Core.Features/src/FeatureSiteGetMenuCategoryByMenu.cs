/*
 * Returns the detailed categories of one menu through the cache service's GetOrFetchLatest, under
 * a key built from the menu id, passing the service's GetMenuCategoryByMenuId call with the
 * feature's cancellation token as the fetch delegate.
 */
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureSiteGetMenuCategoryByMenu : CancellableFeature, IFeatureSiteGetMenuCategoryByMenu
	{
		private readonly ICacheService _cacheService;
		private readonly IChupacabraService _chupacabraService;
		
		/// <summary>
		/// Each dependency left null is resolved from Splat's Locator.Current, so callers may pass
		/// their own instances or nothing.
		/// </summary>
		public FeatureSiteGetMenuCategoryByMenu(
			ICacheService cacheService = null,
			IChupacabraService chupacabraService = null)
		{
			_cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
			_chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
		}

		/// <summary>
		/// Not async: the cache service's task is returned as is, and the same menuId builds both
		/// the cache key and the fetch call.
		/// </summary>
		public Task<List<ApiMenuCategoryDetailed>> Execute(int menuId)
		{
			return _cacheService.GetOrFetchLatest<List<ApiMenuCategoryDetailed>>(
				CacheKeys.MenuCategories(menuId),
				() => _chupacabraService.GetMenuCategoryByMenuId(menuId, CancellationToken.Token)
			);
		}
	}
}
