/*
 * Loads a site's menu list from the cache service and keeps only categories that have times
 * entries. Each category gets one awaited times call, in sequence. Categories with no times are
 * removed, and the rest get their times attached. Group ids, the day of week and available flags
 * are not touched.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureSiteGetFullMenuCategoryTimes : CancellableFeature, IFeatureSiteGetMenu
    {
        private readonly ICacheService _cacheService;
        private readonly IChupacabraService _chupacabraService;
        private readonly IUserService _userService;
        /// <summary>
        /// Dependencies not passed in are resolved from the Splat locator.
        /// </summary>
        public FeatureSiteGetFullMenuCategoryTimes(ICacheService cacheService = null, IChupacabraService chupacabraService = null, IUserService userService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task<List<ApiMenu>> Execute(DateTime time = new DateTime())
        {
            var menu =
                         await _cacheService.GetOrFetchLatest<List<ApiMenu>>(CacheKeys.SiteMenu(_userService.SiteId),
                            () => _chupacabraService.GetMenu(_userService.SiteId, CancellationToken.Token));

            foreach (var m in menu.ToArray())
            {
                // A snapshot is walked so that removing a category from the live list inside the
                // loop doesn't break enumeration.
                foreach (var cat in m.menuCategories.ToArray())
                {
                    var availableTimes = JsonConvert.DeserializeObject<List<ApiMenuCategoryTime>>(
                        await _chupacabraService.GetMenuCategoryTimes(cat.menuCategoryId,
                            CancellationToken.Token));

                    // A null result and an empty list both count as no times; a single entry for
                    // any day keeps the category.
                    if (availableTimes == null || availableTimes.Count == 0)
                    {
                        m.menuCategories.Remove(cat);
                    }
                    else
                    {
                        cat.menuCategoryTimes = availableTimes;
                    }
                }
            }

            return menu;
        }
    }
}
