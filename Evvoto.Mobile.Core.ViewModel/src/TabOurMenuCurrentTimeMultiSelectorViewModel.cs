/*
 * Loads the current site and its location, fetches the menu for a chosen order time, and streams
 * the menu's categories and products into observable collections for the view. The constructor
 * resolves services from Splat's Locator and starts LoadSite at once. A loaded site fills
 * SiteName, triggers LoadLocation and may run LoadMenu. LoadMenu, SelectPreferredTime and
 * ViewMyOrders set SelectedTime, fetch the menu and call ConfigureCategories, whose change to
 * SelectedCategory drives ConfigureProducts through the ConfigureCategoryProducts command. Basket
 * product changes recompute the item count and total price.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class TabOurMenuCurrentTimeMultiSelectorViewModel : BaseTabViewModel
    {
        private readonly ILocationService _locationService;
        private readonly ISiteService _siteService;
        private readonly IBasketService _basketService;
        private readonly IAppConfig _appConfig;

        private readonly string _firstText = "";
        private readonly string _secondText = "";
        private readonly string _thirdText = "";

        private int _currentSiteId { get; set; }

        [Reactive] public ObservableCollection<MenuCategoryViewModel> Categories { get; set; }

        [Reactive] public ObservableCollection<MenuProductViewModel> Products { get; set; }

        [Reactive] public ObservableCollection<DateTime> Times { get; set; }

        [Reactive] public MenuCategoryViewModel SelectedCategory { get; set; }

        [Reactive] public MenuProductViewModel SelectedProduct { get; set; }

        [Reactive] public bool ShowCategories { get; set; }

        [Reactive] public int TotalBasketProducts { get; set; }

        [Reactive] public string BasketPrice { get; set; }

        [Reactive] public DateTime SelectedTime { get; set; }

        [Reactive] public bool ShowTimeInformation { get; set; }

        [Reactive] public bool ShowMenuCategoryInformation { get; set; }

        [Reactive] public bool Loading { get; set; }

        [Reactive] public bool Loaded { get; set; }

        [Reactive] public bool CanChangeProductCategory { get; set; }

        [Reactive] public string StoreInformation { get; set; }

        [Reactive] public OpeningTimesViewModel OpeningTimes { get; set; }

        [Reactive] public MenuCategoryTimesViewModel MenuCategoryTimes { get; set; }

        [ObservableAsProperty] public string SiteName { get; }

        [ObservableAsProperty] public string LocationName { get; }

        [ObservableAsProperty] public string LocationAndSiteName { get; }

        public ReactiveCommand<Unit, Unit> LoadMenu { get; }

        private async Task ConfigureCategories()
        {
            // Nothing is built until a time has been chosen; an unset DateTime equals default
            // (DateTime.MinValue).
            if (SelectedTime == default)
            {
                return;
            }

            _currentSiteId = UserService.SiteId;

            // The collection is replaced rather than cleared, so bound views receive the new
            // instance through the [Reactive] property notification.
            Categories = new ObservableCollection<MenuCategoryViewModel>();

            if (_appConfig.DisplayUserFavourites)
            {
                // The Favourites entry has Id 0; ConfigureProducts recognises it by its
                // Description "Favourites", not by its Id.
                Categories.Insert(0, new MenuCategoryViewModel {Id = 0, Description = "Favourites"});
            }

#pragma warning disable 4014
            // The [Reactive] setter raises a notification only when the value actually changes, so
            // this reruns product configuration only if a category was selected before.
            SelectedCategory = null;
#pragma warning restore 4014

            // This is based on the site service's category count, not on Categories, so a
            // Favourites entry on its own does not make it true.
            ShowCategories = _siteService.Categories.Count > 0;

            var availableCategories = _siteService.Categories.Items
                .Select(api => new MenuCategoryViewModel()
                {
                    Id = api.menuCategoryId,
                    Description = api.description
                })
                .ToList();

            // Empty-menu path: the opening-times view switches to its no-products state, and no
            // category gets selected.
            if (!availableCategories.Any())
            {
                ShowTimeInformation = (TotalBasketProducts == 0 && SelectedTime != default);

                Loaded = SelectedCategory == null && !Products.Any() && SelectedTime != default;

                OpeningTimes.ShowNoProducts();

                return;
            }

            // Each category is followed by a 90 ms pause, so the entries appear one at a time; ten
            // categories take about 0.9 s before the first one is selected.
            foreach (var category in availableCategories)
            {
                Categories.Add(category);

                await Task.Delay(90);
            }

#pragma warning disable 4014
            // Selecting the first entry (Favourites when enabled, otherwise the first site
            // category) starts product loading through the SelectedCategory observer.
            SelectedCategory = Categories.FirstOrDefault();
#pragma warning restore 4014
        }

        /// <summary>
        /// CanChangeProductCategory stays false while this runs and is set back to true on each
        /// return path below. Products is emptied first, so any early exit leaves an empty list.
        /// </summary>
        private async Task<Unit> ConfigureProducts(MenuCategoryViewModel selectedCategory)
        {
            CanChangeProductCategory = false;
            Products = new ObservableCollection<MenuProductViewModel>();

            var category = new ApiMenuCategory();

            if (selectedCategory != null)
            {
                // Favourites gets a synthetic category that is marked available and has an empty
                // product list; its products come from the basket's favourites further down.
                if (selectedCategory.Description.Equals("Favourites"))
                {
                    category.available = true;
                    category.description = "Favourites";
                    category.menuProducts = new List<ApiMenuProduct>();
                }
                else
                {
                    // If no site category has a matching Id, category becomes null, and the
                    // empty-products check below ends the method.
                    category = _siteService.Categories.Items.FirstOrDefault(x => x.menuCategoryId.Equals(selectedCategory.Id));
                }
            }
            else
            {
                // With no selection, the site's first category is used; when the site has no
                // categories, the method ends here.
                if (_siteService.Categories.Items.FirstOrDefault() == null)
                {
                    CanChangeProductCategory = true;
                    return Unit.Default;
                }

                category = _siteService.Categories.Items.FirstOrDefault();
            }

            // An unavailable category is passed to MenuCategoryTimes, and the category-information
            // panel is shown instead of products.
            if (category != null && !category.available)
            {
                MenuCategoryTimes.SelectedCategory = category;

                CanChangeProductCategory = true;

                ShowMenuCategoryInformation = true;

                return Unit.Default;
            }

            ShowMenuCategoryInformation = false;

            // A missing category has a null description, which differs from "Favourites", so it
            // ends here just like a category with no products. The Favourites category passes this
            // check even though its list is empty.
            if (category?.description != "Favourites" && (category?.menuProducts == null || !category.menuProducts.Any()))
            {
                CanChangeProductCategory = true;
                return Unit.Default;
            }

            var menuProducts = new List<MenuProductViewModel>();

            if (category.description.Equals("Favourites"))
            {
                var matchingFavourites = new List<MenuProductViewModel>();

                // All products of all site categories are flattened so that each favourite can be
                // matched by productId; if a product appears in several categories, FirstOrDefault
                // takes the first match.
                var toCheck = _siteService.Categories.Items.SelectMany(x => x.menuProducts).ToList();

                foreach (var favItem in _basketService.Favourites.Items)
                {
                    var favouriteProduct = toCheck.FirstOrDefault(x => x.productId == favItem.productId);

                    if (favouriteProduct == null)
                    {
                        continue;
                    }

                    var inAvailableCategory = false;

                    // favouriteProduct was taken from these same lists, so at least its own
                    // category contains it. The loop only records whether any category containing
                    // it is available; a favourite that appears only in unavailable categories is
                    // skipped.
                    foreach (var cat in _siteService.Categories.Items)
                    {
                        if (cat.menuProducts.Contains(favouriteProduct) && cat.available)
                        {
                            inAvailableCategory = true;
                        }
                    }

                    if (!inAvailableCategory)
                    {
                        continue;
                    }

                    // CategoryId is the selected category's Id (0 for Favourites), or, when called
                    // with a null selection, the fallback category's menuCategoryId. This is the
                    // value later passed to SetSelectedProduct.
                    matchingFavourites.Add(new MenuProductViewModel
                    {
                        CategoryId = selectedCategory == null ? category.menuCategoryId : selectedCategory.Id,
                        Description = favouriteProduct.description,
                        Id = favouriteProduct.productId,
                        IsFavourite = true,
                        ImageUrl = favouriteProduct.Product == null ? "" : favouriteProduct.Product.imageUrl,
                        Price = Locator.Current.GetService<ICurrencyService>().Format(favouriteProduct.price)
                    });
                }

                menuProducts = matchingFavourites;
            }
            else
            {
                // For a normal category, the favourite flag of each product is looked up in the
                // basket service.
                menuProducts = category.menuProducts.Select(api => new MenuProductViewModel
                {
                    CategoryId = selectedCategory == null ? category.menuCategoryId : selectedCategory.Id,
                    Description = api.description,
                    Id = api.productId,
                    IsFavourite = _basketService.IsInFavourites(api.productId),
                    ImageUrl = api.Product == null ? "" : api.Product.imageUrl,
                    Price = Locator.Current.GetService<ICurrencyService>().Format(api.price)
                }).ToList();
            }

            if (!menuProducts.Any())
            {
                CanChangeProductCategory = true;
                return Unit.Default;
            }

            // The delay comes before each add, so the first product appears after 90 ms. Five
            // products take about 450 ms, plus the final 90 ms before the category can be changed
            // again.
            foreach (var product in menuProducts)
            {
                await Task.Delay(90);

                Products.Add(product);
            }

            // The time banner is shown only while the basket is empty and a time has been chosen.
            ShowTimeInformation = (TotalBasketProducts == 0 && SelectedTime != default);

            Loaded = SelectedCategory == null && !Products.Any() && SelectedTime != default;

            await Task.Delay(90);

            CanChangeProductCategory = true;

            return Unit.Default;
        }

        public ReactiveCommand<Unit, ApiSite> LoadSite { get; }

        public ReactiveCommand<int, ApiLocation> LoadLocation { get; }

        public ReactiveCommand<Unit, Unit> ViewMyOrders { get; }

        public ReactiveCommand<Unit, Unit> Selector { get; }

        public ReactiveCommand<Unit, Unit> Selected { get; }

        /// <summary>
        /// Recomputes the basket item count and the total price. For example, products at 4.00 and
        /// 3.00, one with a multiple extra at 0.50 × 3 and a single extra at 1.00, give 7.00 + 1.50
        /// + 1.00 = 9.50, which is then formatted by the currency service.
        /// </summary>
        private void CheckBasket()
        {
            TotalBasketProducts = _basketService.Products.Items.Count();

            var currencyService = Locator.Current.GetService<ICurrencyService>();

            var productsPriceDec = _basketService.Products.Items.Select(x => x.ProductPrice).Sum();

            var extrasPriceDec = _basketService.Products.Items.Select(p => p.Extras.Select(e => e.IsMultiple ? (e.Price * e.Quantity) : e.Price).Sum()).Sum();

            BasketPrice = currencyService.Format(productsPriceDec + extrasPriceDec);

            ShowTimeInformation = (TotalBasketProducts == 0 && SelectedTime != default);
        }

        public ReactiveCommand<int, Unit> RemoveFavourite { get; }

        public ReactiveCommand<Unit, Unit> ViewBasket { get; }

        public ReactiveCommand<Unit, Unit> ChangeSelectorVisibility { get; }

        public ReactiveCommand<Unit, Unit> ShowSelector { get; }

        /// <summary>
        /// Only order slots later than the current clock are kept; when none remain, the opening
        /// times are shown instead of a time list.
        /// </summary>
        private void ConfigureTimes()
        {
            Times = new ObservableCollection<DateTime>(
                _siteService.OrderSlots.Where(t => t > DateTime.Now).ToList());

            if (!Times.Any())
            {
                OpeningTimes.ShowOpeningTimes();
            }
        }

        public ReactiveCommand<DateTime, Unit> SelectPreferredTime { get; }

        public ReactiveCommand<MenuCategoryViewModel, Unit> ConfigureCategoryProducts { get; }

        public TabOurMenuCurrentTimeMultiSelectorViewModel()
        {
            // These services come from Splat's Locator, so they must be registered before this
            // view model is constructed.
            _siteService = Locator.Current.GetService<ISiteService>();
            _basketService = Locator.Current.GetService<IBasketService>();
            _appConfig = Locator.Current.GetService<IAppConfig>();
            _locationService = Locator.Current.GetService<ILocationService>();

            OpeningTimes = new OpeningTimesViewModel(_siteService);
            MenuCategoryTimes = new MenuCategoryTimesViewModel();
            Categories = new ObservableCollection<MenuCategoryViewModel>();
            Products = new ObservableCollection<MenuProductViewModel>();
            Times = new ObservableCollection<DateTime>();

            // Every change of SelectedTime to a non-default value runs Selector, which rebuilds
            // Times only when the chosen time is already in the past.
            this.ObservableForProperty(_ => _.SelectedTime)
                .Where(time => time.Value != default)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, _ => _.Selector);

            ConfigureCategoryProducts = ReactiveCommand.CreateFromTask<MenuCategoryViewModel, Unit>(ConfigureProducts);

            // Every change is forwarded. For null, ConfigureProducts falls back to the site's
            // first category.
            this.ObservableForProperty(_ => _.SelectedCategory)
                .Select(selected => selected.Value)
                .InvokeCommand(this, _ => _.ConfigureCategoryProducts);

            LoadLocation = ReactiveCommand.CreateFromTask<int, ApiLocation>(id =>
            {
                return _locationService.Get(id);
            }).DisposeWith(Disposables);

            // A null location result is filtered out, so LocationName keeps its previous value.
            LoadLocation
                .Where(x => x != null)
                .Select(x => x.shortDescription)
                .ToPropertyEx(this, x => x.LocationName)
                .DisposeWith(Disposables);

            // LoadSite is the entry point: a non-null site sets SiteName and loads the location
            // given by UserService.LocationId.
            LoadSite = ReactiveCommand.CreateFromTask<Unit, ApiSite>(x => _siteService.GetCurrent())
                .DisposeWith(Disposables);

            LoadSite
                .Where(x => x != null)
                .Select(site => site.description)
                .ToPropertyEx(this, model => model.SiteName)
                .DisposeWith(Disposables);

            LoadSite
                .Where(x => x != null)
                .Select(x => UserService.LocationId)
                .InvokeCommand(this, _ => _.LoadLocation)
                .DisposeWith(Disposables);

            // Runs the site load as soon as the view model is constructed; the subscription is
            // disposed together with Disposables.
            LoadSite
                .Execute().Subscribe()
                .DisposeWith(Disposables);

            ViewBasket = ReactiveCommand.CreateFromTask<Unit>(async x =>
            {
                await Navigator.FromOurMenuToBasket();
            });

            // Removes the favourite, then rebuilds the products for the current selection by
            // calling ConfigureProducts directly rather than through ConfigureCategoryProducts.
            RemoveFavourite = ReactiveCommand.CreateFromTask<int, Unit>(async id =>
            {
                await _basketService.RemoveFavourite(id);
                await ConfigureProducts(SelectedCategory);
                return Unit.Default;
            });

            Selected = ReactiveCommand.Create(() => { });

            // A chosen product is recorded in the site service and SelectedProduct is reset to
            // null, so the same product can be chosen again. The reset feeds null back into this
            // pipeline, where the Where filter drops it. Selected then fires as a signal with no
            // body of its own.
            this.WhenAnyValue(x => x.SelectedProduct)
                .Select(x => (x, false))
                .Where(x => x.Item1 != null)
                .Do(product =>
                {
                    _siteService.SetSelectedProduct(product.Item1.CategoryId, product.Item1.Id, product.Item1.Description);
                    SelectedProduct = null;
                })
                .Select(x => Unit.Default)
                .InvokeCommand(this, x => x.Selected);

            Selector = ReactiveCommand.Create(() =>
            {
                if (SelectedTime < DateTime.Now)
                {
                    ConfigureTimes();
                }
            });

            // Restores the basket's stored preferred time; assigning SelectedTime also triggers
            // Selector through the observer above.
            LoadMenu = ReactiveCommand
                .CreateFromTask<Unit, Unit>(async id =>
                {
                    OpeningTimes.Hide();
                    SelectedTime = _basketService.PreferredTimeObject;

                    _basketService.SetPreferredTime(SelectedTime);

                    await _siteService.GetMenu(SelectedTime);

                    await ConfigureCategories();

                    return Unit.Default;
                });

            // Both LoadMenu and ViewMyOrders write Loading, so whichever of them changes state
            // last decides its value.
            LoadMenu
                .IsExecuting
                .Subscribe(x => Loading = x)
                .DisposeWith(Disposables);

            // Does nothing while a category is selected. Otherwise it resets the time to now,
            // clears the category and product state, reloads the menu, the basket and (when
            // enabled) the favourites, then rebuilds categories and times.
            ViewMyOrders = ReactiveCommand.CreateFromTask(async () =>
            {
                if (SelectedCategory != null)
                {
                    return;
                }

                OpeningTimes.Hide();
                SelectedTime = DateTime.Now;
                _basketService.SetPreferredTime(DateTime.Now);
                ShowTimeInformation = false;
                Categories = new ObservableCollection<MenuCategoryViewModel>();
#pragma warning disable 4014
                SelectedCategory = null;
#pragma warning restore 4014
                ShowCategories = false;
                Products = new ObservableCollection<MenuProductViewModel>();
                // SelectedTime was just set to the current clock, which is not default, so
                // ConfigureCategories goes ahead.
                await _siteService.GetMenu(SelectedTime);

                await _basketService.Load();

                if (_appConfig.DisplayUserFavourites)
                {
                    await _basketService.GetFavourites();
                }

                await ConfigureCategories();

                ConfigureTimes();

                // Loaded is true here only when no future order slot exists.
                Loaded = !Times.Any();
            });

            ViewMyOrders
                .IsExecuting
                .Subscribe(x => Loading = x)
                .DisposeWith(Disposables);

            // LoadMenu runs after a site load only if UserService.SiteId is negative or VatType is
            // not positive; for example, SiteId 5 with VatType 2 skips it.
            LoadSite
                .Select(_ => Unit.Default)
                .Where(x => UserService.SiteId < 0 || !(_basketService.VatType > 0))
                .InvokeCommand(this, _ => _.LoadMenu)
                .DisposeWith(Disposables);

            // Clearing the selection reruns ConfigureProducts with null, which loads the products
            // of the site's first category; ShowSelector below does the same after hiding the
            // opening times.
            ChangeSelectorVisibility = ReactiveCommand.Create<Unit>(x =>
            {
#pragma warning disable 4014
                SelectedCategory = null;
#pragma warning restore 4014
            });

            // Same sequence as LoadMenu, but it uses the time passed in instead of the basket's
            // stored preferred time.
            SelectPreferredTime = ReactiveCommand.CreateFromTask<DateTime, Unit>(async time =>
            {
                OpeningTimes.Hide();

                SelectedTime = time;

                _basketService.SetPreferredTime(time);

                await _siteService.GetMenu(time);

                await ConfigureCategories();

                return Unit.Default;
            });

            ShowSelector = ReactiveCommand.CreateFromTask(async () =>
            {
                OpeningTimes.Hide();

                SelectedCategory = null;
            });

            // Each change set on the basket's products recomputes the count, the total and the
            // time banner.
            _basketService.Products.Connect().Subscribe(x => CheckBasket());
        }
    }
}
