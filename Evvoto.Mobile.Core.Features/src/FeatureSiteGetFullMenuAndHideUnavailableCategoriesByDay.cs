/*
 * Builds a site's menu list for an ordering time and marks every kept category available. The
 * cached site menu is reshaped using group ids from a time-specific menu call. For current groups
 * that hold a product ready in time, products that can't be prepared by the requested time are
 * dropped. Each product's calories are filled in from a nutrition call. A per-category times call
 * then removes categories not served today. Objects in the returned list are modified in place.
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
    public class FeatureSiteGetFullMenuAndHideUnavailableCategoriesByDay : CancellableFeature, IFeatureSiteGetMenu
    {
        private readonly ICacheService _cacheService;
        private readonly IChupacabraService _chupacabraService;
        private readonly IUserService _userService;
        public FeatureSiteGetFullMenuAndHideUnavailableCategoriesByDay(ICacheService cacheService = null, IChupacabraService chupacabraService = null, IUserService userService = null)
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

            // Current group ids for the requested time, sent as "HH:mm"; a default time sends
            // "00:00".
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

                var copy = new List<ApiMenuCategory>();

                allGroups.ForEach(id =>
                {
                    if (list.Contains(id))
                    {
                        var tryAdd = m.menuCategories.FirstOrDefault(x => x.menuCategoryId.Equals(id));
                        // A product is ready when time is at or after now plus its prepTime in
                        // minutes. At 12:00 with time 12:30, prepTime 20 gives 12:20 and passes,
                        // while prepTime 45 gives 12:45 and fails.
                        if (CanAdd(tryAdd, time))
                        {
                            // Products without Product data pass the filter; only products shown
                            // to be not ready by time are removed.
                            tryAdd.menuProducts = tryAdd.menuProducts.Where(product => product.Product == null || time >= DateTime.Now.AddMinutes(product.Product.prepTime)).ToList();
                            tryAdd.available = true;
                            copy.Add(tryAdd);
                        }
                        else
                        {
                            // This lookup repeats the one for tryAdd, so on this path the category
                            // is added with all its products.
                            var disableCategoryInstead = m.menuCategories.FirstOrDefault(x => x.menuCategoryId.Equals(id));
                            if (disableCategoryInstead != null)
                            {
                                tryAdd.available = true;
                                copy.Add(disableCategoryInstead);
                            }
                        }
                    }
                    else
                    {
                        // The category is not in a current group, so it is kept unfiltered and
                        // marked available; a missing lookup is skipped.
                        var add = m.menuCategories.FirstOrDefault(x => x.menuCategoryId.Equals(id));
                        if (add == null) return;
                        add.available = true;
                        copy.Add(add);
                    }
                });

                m.menuCategories = copy;
            });
            foreach (var m in menu.ToArray())
            {
                // A snapshot is walked because Remove below changes the live list during the loop.
                foreach (var cat in m.menuCategories.ToArray())
                {
                    var json = await _chupacabraService.GetMenuCategoryTimes(cat.menuCategoryId, CancellationToken.Token);
                    var availableTimes = JsonConvert.DeserializeObject<List
                        <ApiMenuCategoryTime>>(json);

                    var dayOfWeek = (int)DateTime.Today.DayOfWeek;
                    var parsed = dayOfWeek + 1;

                    // Calories are fetched with one awaited call per product, even in categories
                    // that the day check below then removes.
                    if (cat.menuProducts != null)
                    foreach (var product in cat.menuProducts)
                    {
                        var json2 = await _chupacabraService.GetProductNutritionInformation(product.productId, CancellationToken.Token);
                        var nutrition = JsonConvert.DeserializeObject<List<ApiNutrition>>(json2);
                        if (nutrition == null || !nutrition.Any())
                        {
                            product.calories = 0;
                        }
                        else
                        {
                            // Only an entry whose Description equals "Calories" exactly counts;
                            // with no such entry, or an empty result, calories is 0.
                            var cals = nutrition.FirstOrDefault(x => x.Description.Equals("Calories"));
                            product.calories = cals?.ValuePerPortion ?? 0;
                        }
                    }

                    // Sunday is 0 in DayOfWeek, so parsed numbers days 1 to 7; a category is kept
                    // only if a time entry matches today.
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
        /// A product counts only if it has Product data and its prep time fits before time; a null
        /// category or no products gives false.
        /// </summary>
        private bool CanAdd(ApiMenuCategory category, DateTime time)
        {
            if (category?.menuProducts != null && category.menuProducts.Any())
            {
                return category.menuProducts.Any(product => product.Product != null && time >= DateTime.Now.AddMinutes(product.Product.prepTime));
            }

            return false;
        }
    }
}
