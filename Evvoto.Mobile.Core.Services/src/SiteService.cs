/*
 * Holds menu, ordering and delivery state for a site and fetches it through feature objects
 * resolved from the Splat locator. GetMenu is the main loader: it refills the Categories cache
 * from the fetched menus, works out the shortest lead time, picks a delivery option and asks for
 * order slots. SetSelectedProduct and SetInitialDeliveryCategory read Categories, so they only
 * find entries after GetMenu has filled it. The other methods either pass feature results straight
 * through or filter them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using DynamicData;
using ReactiveUI.Fody.Helpers;
using Splat;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Interfaces.Features;

using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Services.Base;

namespace Evvoto.Mobile.Core.Services
{
    public class SiteService : CancellableService, ISiteService
    {
        /// <summary>
        /// Each feature property asks the locator on every access, so the service keeps no
        /// reference to a feature between calls.
        /// </summary>
        IFeatureSiteGetAll All => Locator.Current.GetService<IFeatureSiteGetAll>();

        IFeatureSiteGetCurrent Current => Locator.Current.GetService<IFeatureSiteGetCurrent>();

        IFeatureSiteGetMenu Menu => Locator.Current.GetService<IFeatureSiteGetMenu>();

        IFeatureSiteGetDeliveryOptions DeliveryOptions => Locator.Current.GetService<IFeatureSiteGetDeliveryOptions>();

        IFeatureSiteGetSlots Slots => Locator.Current.GetService<IFeatureSiteGetSlots>();

        IFeatureSiteGetDeliveryLocations DeliveryLocations => Locator.Current.GetService<IFeatureSiteGetDeliveryLocations>();

        IFeatureSiteGetVatTypes VatTypes => Locator.Current.GetService<IFeatureSiteGetVatTypes>();

        IFeatureSiteGetMenuCategoryTimes MenuCategories => Locator.Current.GetService<IFeatureSiteGetMenuCategoryTimes>();

        IFeatureSiteGetMenuCategoryByMenu DetailedMenuCategories => Locator.Current.GetService<IFeatureSiteGetMenuCategoryByMenu>();

        /// <summary>
        /// Both caches are keyed by menuCategoryId, so AddOrUpdate replaces an entry with the same
        /// id instead of adding a second one.
        /// </summary>
        public SourceCache<ApiMenuCategory, int> Categories { get; }
        public SourceCache<ApiMenuCategoryDetailed, int> DetailedCategories { get; }

        /// <summary>
        /// Reactive properties raise change notifications when assigned, so observers see
        /// selections and dates as soon as they are set.
        /// </summary>
        [Reactive] public ApiMenuProduct SelectedProduct { get; set; }
        [Reactive] public ApiMenuCategory InitialDeliveryCategory { get; set; }

        [Reactive] public DateTime OrderDate { get; set; }
        [Reactive] public int DeliveryOption { get; set; }
        [Reactive] public ApiSiteTime TimeInformation { get; set; }
        [Reactive] public DateTime SelectedDeliveryDate { get; set; }
        [Reactive] public DateTime SelectedMenuDate { get; set; }
        /// <summary>
        /// Only GetMenu writes this, and only when exactly one menu comes back; otherwise it keeps
        /// its previous value.
        /// </summary>
        public int MenuId { get; set; }

        public List<DateTime> OrderSlots { get; set; }

        public SiteService() : base()
        {
            Categories = new SourceCache<ApiMenuCategory, int>(x => x.menuCategoryId);
            DetailedCategories = new SourceCache<ApiMenuCategoryDetailed, int>(x => x.menuCategoryId);
            OrderSlots = new List<DateTime>();
        }

        public Task<IEnumerable<ApiSite>> GetAll()
        {
            return All.Execute();
        }

        public Task<ApiSite> GetCurrent()
        {
            return Current.Execute();
        }

        /// <summary>
        /// The default time argument is DateTime's default value and is passed to the menu feature
        /// unchanged.
        /// </summary>
        public async Task GetMenu(DateTime time = new DateTime())
        {
            // Both collections are emptied before the await, so observers see them empty while the
            // fetch runs, and they stay empty if the fetch throws.
            Categories.Clear();
            OrderSlots.Clear();

            var menus = await Menu.Execute(time);

            if(menus != null && menus.Any())
            {
                // update menu categories
                menus.ForEach(apiMenu =>
                {
                    // Categories from every menu go into one cache; when two menus share a
                    // category id, the later menu's entry wins.
                    Categories.AddOrUpdate(apiMenu.menuCategories);

                });

                if (menus.Count.Equals(1))
                {
                    MenuId = menus.FirstOrDefault().menuId;
                }
            }

            List<int> leadTimesInMinutes = new List<int>();

            // A null result is treated as no menus, which gives a wait time of zero.
            foreach (var menu in menus ?? new List<ApiMenu>())
            {
                foreach(var ApiMenuCategory in menu.menuCategories)
                {
                    if(ApiMenuCategory.menuCategoryTimes != null)
                    {
                        // For each category time with actionTypeId 2, every product in the
                        // category adds one candidate: that time's leadTime plus the product's
                        // prepTime, or plus zero when the product has no Product. For example,
                        // leadTime 30 with products of prepTime 10 and 5 yields 40 and 35.
                        foreach (var ApiMenuCategoryTime in ApiMenuCategory.menuCategoryTimes.Where(x => x.actionTypeId == 2))
                        {
                            foreach (var ApiMenuProduct in ApiMenuCategory.menuProducts)
                            {
                                int leadTtime = ApiMenuCategoryTime.leadTime;
                                int prepTime = ApiMenuProduct.Product?.prepTime ?? 0;
                                leadTimesInMinutes.Add(leadTtime + prepTime);
                            }

                        }
                    }

                }
            }

            // The smallest candidate becomes the wait time, so 35 in the example above; with no
            // candidates it is zero.
            int waitTime = leadTimesInMinutes.Any() ? leadTimesInMinutes.Min() : 0;

            var deliveryOptions = await DeliveryOptions.Execute();

            // With no delivery options the option falls back to 1; otherwise the first option's
            // orderTypeId is used.
            if(deliveryOptions == null || !deliveryOptions.Any())
            {
                DeliveryOption = 1;
            }
            else
            {
                DeliveryOption = deliveryOptions.FirstOrDefault().orderTypeId;
            }

            // The slots are computed from the current site and the wait time, and they replace the
            // list that was cleared at the start.
            OrderSlots = Slots.Execute(await Current.Execute(), waitTime);

           
        }

        /// <summary>
        /// Returns the menus for another date without touching Categories, OrderSlots or MenuId.
        /// </summary>
        public Task<List<ApiMenu>> GetChangedMenu(DateTime time)
        {
            return Menu.Execute(time);
        }

        /// <summary>
        /// A default orderDate leaves OrderDate unchanged, so callers can select a product without
        /// resetting the date.
        /// </summary>
        public void SetSelectedProduct(int categoryId, int productId, string description, DateTime orderDate = new DateTime())
        {
            if(orderDate != new DateTime())
            {
                OrderDate = orderDate;
            }

            // A negative product id clears the selection; OrderDate may already have been updated
            // above.
            if (productId < 0)
            {
                SelectedProduct = null;
                return;
            }

            ApiMenuCategory category = Categories.Items.FirstOrDefault(x => x.menuCategoryId.Equals(categoryId));

            // When the category id is unknown, the first product with a matching id in any cached
            // category is chosen, and description is not compared.
            if (category == null)
            {
                foreach(var ApiMenuCategory in Categories.Items)
                {
                    foreach(var ApiMenuProduct in ApiMenuCategory.menuProducts)
                    {
                        if (ApiMenuProduct.productId.Equals(productId))
                        {
                            SelectedProduct = ApiMenuProduct;
                            return;
                        }
                    }
                }
            }

            // With a known category, both productId and description must match; if nothing
            // matches, the previous selection stays in place.
            if (category != null && category.menuProducts.Any(x => x.productId.Equals(productId)))
            {
                var product = category.menuProducts.FirstOrDefault(x => x.productId.Equals(productId) && x.description.Equals(description));

                if (product != null)
                {
                    SelectedProduct = product;
                }
            }
        }

        /// <summary>
        /// Keeps only the locations whose sites list contains the given site id.
        /// </summary>
        public async Task<List<ApiDeliveryLocation>> GetDeliveryLocations(int siteId)
        {
            var deliveryLocations = await DeliveryLocations.Execute();

            return deliveryLocations.Where(deliveryLocation => deliveryLocation.sites.Any(x => x.siteId.Equals(siteId))).ToList();
        }

        public Task<IEnumerable<ApiVatType>> GetVatTypes()
        {
           return VatTypes.Execute();
        }

        public void SetSelectedDeliveryDate(DateTime deliveryDate)
        {
            SelectedDeliveryDate = deliveryDate;
        }

        /// <summary>
        /// Fetched categories are added to DetailedCategories by menuCategoryId; unlike GetMenu,
        /// this does not clear the cache first, so entries from earlier calls remain.
        /// </summary>
        public async Task GetDetailedMenuCategories(int menuId)
        {
            List<ApiMenuCategoryDetailed> detailedCategories = await DetailedMenuCategories.Execute(menuId);
            if (detailedCategories != null && detailedCategories.Any())
            {
                // update menu categories
                detailedCategories.ForEach(apiMenu =>
                {
                    DetailedCategories.AddOrUpdate(detailedCategories);

                });
            }
        }

        public void SetInitialDeliveryCategory(int categoryId)
        {
            // The result is null when Categories holds no category with that id, for example
            // before GetMenu has run.
            InitialDeliveryCategory = Categories.Items.Where(x => x.menuCategoryId == categoryId).FirstOrDefault();
        }

        public void SetSelectedMenuDate(DateTime deliveryDate)
        {
            SelectedMenuDate = deliveryDate;
        }

    }
}
