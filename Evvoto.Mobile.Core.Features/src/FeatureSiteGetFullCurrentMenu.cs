/*
 * Builds a site's menu list for a given time and reshapes each menu's categories. The site menu
 * comes from the cache service. A second, time-specific menu call supplies the group ids that
 * count as current. Each menu's categories are rebuilt into a new list with their available flag
 * set. A per-category times call then removes categories with no entry for today's day and
 * attaches the times to the rest. The returned menu objects are modified in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureSiteGetFullCurrentMenu : CancellableFeature, IFeatureSiteGetMenu
    {
        private readonly ICacheService _cacheService;
        private readonly IChupacabraService _chupacabraService;
        private readonly IUserService _userService;
        private readonly IAppConfig _appConfig;
        /// <summary>
        /// Any dependency left null is resolved from the Splat locator, so callers may pass their
        /// own or none.
        /// </summary>
        public FeatureSiteGetFullCurrentMenu(ICacheService cacheService = null, IChupacabraService chupacabraService = null, IUserService userService = null)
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

            // Current group ids for the requested time, sent as 24-hour "HH:mm"; the default time
            // sends "00:00".
            var list = JsonConvert.DeserializeObject<List<ApiProductGroup>>(await _chupacabraService.GetMenu(_userService.SiteId, time.ToString("HH:mm"), CancellationToken.Token))
                .Select(x => x.groupId).ToList();
            // Holds the category ids of the menu being walked; cleared for each menu.
            var allGroups = new List<int>();

            menu.ForEach(m =>
            {
                allGroups.Clear();
                m.menuCategories.ForEach(cat =>
                {
                    allGroups.Add(cat.menuCategoryId);
                });

                // If two categories share an id, FirstOrDefault below finds the first each time,
                // so copy holds that object twice.
                var copy = new List<ApiMenuCategory>();

                allGroups.ForEach(id =>
                {
                    if (list.Contains(id))
                    {
                        var tryAdd = m.menuCategories.FirstOrDefault(x => x.menuCategoryId.Equals(id));
                        // The category is in a current group and has a product with Product data,
                        // so it is marked available.
                        if (CanAdd(tryAdd, time))
                        {
                            tryAdd.available = true;
                            copy.Add(tryAdd);
                        }
                        else
                        {
                            // The category is in a current group but CanAdd failed, so it is kept
                            // and marked unavailable.
                            var disableCategoryInstead = m.menuCategories.FirstOrDefault(x => x.menuCategoryId.Equals(id));
                            if (disableCategoryInstead != null)
                            {
                                tryAdd.available = false;
                                copy.Add(disableCategoryInstead);
                            }
                        }
                    }
                    else
                    {
                        // The category is not in a current group, so it is kept and marked
                        // unavailable; a null lookup returns early from the lambda.
                        var add = m.menuCategories.FirstOrDefault(x => x.menuCategoryId.Equals(id));
                        if (add == null) return;
                        add.available = false;
                        copy.Add(add);
                    }
                });

                // The rebuilt list replaces the original, so category order follows allGroups,
                // which holds this menu's ids in the menu's own order.
                m.menuCategories = copy;
            });
            foreach (var m in menu.ToArray())
            {
                // A snapshot is walked because Remove below changes the live list during the loop.
                foreach (var cat in m.menuCategories.ToArray())
                {
                    var availableTimes = JsonConvert.DeserializeObject<List<ApiMenuCategoryTime>>(
                        await _chupacabraService.GetMenuCategoryTimes(cat.menuCategoryId,
                            CancellationToken.Token));

                    var dayOfWeek = (int)DateTime.Today.DayOfWeek;
                    // DayOfWeek counts Sunday as 0, so adding one numbers days 1 to 7; on a
                    // Wednesday, 3 becomes 4.
                    var parsed = dayOfWeek + 1;

                    // A category is kept only if its times include today's number; one times call
                    // is awaited per category, in sequence.
                    if (availableTimes == null || availableTimes.Count == 0 || !availableTimes.Any(x => x.dayOfWeek == parsed))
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

        /// <summary>
        /// True when the category has products and at least one carries non-null Product data; a
        /// null category or an empty product list gives false.
        /// </summary>
        private bool CanAdd(ApiMenuCategory category, DateTime time)
        {
            if (category?.menuProducts != null && category.menuProducts.Any())
            {
                return category.menuProducts.Any(product => product.Product != null);
            }

            return false;
        }
    }
}
