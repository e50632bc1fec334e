/*
 * Drives the menu tab. It loads the current site's menu and basket, fills categories and then
 * products into the view one at a time, and keeps a running basket total. When a LoadMenu run
 * finishes, it triggers LoadSite. A non-null site then triggers LoadLocation with the user's
 * location id, and the two names combine into LocationAndSiteName. Choosing a category rebuilds
 * the product list, and choosing a product records it with the site service and opens the detail
 * page. Every change in the basket service's product list recomputes the item count and formatted
 * price.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Collections.ObjectModel;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class TabOurMenuViewModel : BaseTabViewModel
    {
        private readonly ILocationService _locationService;
        private readonly ISiteService _siteService;
        private readonly IBasketService _basketService;

        [Reactive]
        public ObservableCollection<MenuCategoryViewModel> Categories { get; set; }

        [Reactive]
        public ObservableCollection<MenuProductViewModel> Products { get; set; }

        [Reactive]
        public MenuCategoryViewModel SelectedCategory { get; set; }

        [Reactive]
        public MenuProductViewModel SelectedProduct { get; set; }

        [Reactive]
        public bool ShowCategories { get; set; }

        [Reactive]
        public int TotalBasketProducts { get; set; }

        [Reactive]
        public string BasketPrice { get; set; }

        [Reactive]
        public bool Loading { get; set; }

        [Reactive]
        public bool Loaded { get; set; }

        [ObservableAsProperty]
        public string SiteName { get; }

        [ObservableAsProperty]
        public string LocationName { get; }

        [ObservableAsProperty]
        public string LocationAndSiteName { get; }

        public ReactiveCommand<Unit, Unit> LoadMenu { get; }

        public ReactiveCommand<Unit, ApiSite> LoadSite { get; }

        public ReactiveCommand<int, ApiLocation> LoadLocation { get; }

        public ReactiveCommand<Unit, Unit> ViewMyOrders { get; }

        public ReactiveCommand<Unit, Unit> Selector { get; }

        public ReactiveCommand<Unit, Unit> Selected { get; }

        public ReactiveCommand<Unit, Unit> ViewBasket { get; }

        /// <summary>
        /// Id of the site whose menu is currently shown. LoadMenuExecute compares against it to
        /// skip reloading. It stays 0 until the first successful load, so any positive site id
        /// loads once.
        /// </summary>
        private int _currentSiteId { get; set; }

        public TabOurMenuViewModel(ILocationService locationService = null, ISiteService siteService = null, IBasketService basketService = null)
        {
            _locationService = locationService ?? Locator.Current.GetService<ILocationService>();
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();

            Categories = new ObservableCollection<MenuCategoryViewModel>();
            Products = new ObservableCollection<MenuProductViewModel>();

            LoadSite = ReactiveCommand.CreateFromTask(() => _siteService.GetCurrent());
            LoadSite.Where(x => x != null).Select(x => x.description).ToPropertyEx(this, x => x.SiteName);
            LoadLocation = ReactiveCommand.CreateFromTask<int, ApiLocation>(id => _locationService.Get(id));
            LoadLocation.Where(x => x != null).Select(x => x.shortDescription).ToPropertyEx(this, x => x.LocationName);
            // The location is looked up only after a site arrives, using the location id held by
            // UserService at that moment rather than anything in the site result.
            LoadSite.Where(x => x != null).Select(_ => UserService.LocationId).InvokeCommand(LoadLocation);
            // Before either name has loaded, the missing part interpolates as empty, so the text
            // starts as " - " and fills in as each command returns.
            this.WhenAnyValue(x => x.LocationName, x => x.SiteName, (location, site) => $"{location} - {site}")
                .ToPropertyEx(this, x => x.LocationAndSiteName);

            // The menu tab loads the site's whole menu (no collection time is chosen) each time it shows, once
            // the site has changed; without a site and VAT type the order stepper opens.
            LoadMenu = ReactiveCommand.CreateFromTask(LoadMenuExecute);
            // Covers the menu, basket and staggered category inserts, but not the product inserts,
            // which run separately from the SelectedCategory subscription after this command ends.
            LoadMenu.IsExecuting.Subscribe(x => Loading = x);
            // InvokeCommand fires only when LoadMenu completes without throwing, so the site
            // header refreshes after every successful run, including runs that returned early
            // because the site had not changed.
            LoadMenu.InvokeCommand(LoadSite);
            Selector = ReactiveCommand.CreateFromTask(() => Navigator.Push<OrderStepperViewModel>(false));
            // Checked after each successful LoadMenu run: a site id below 0 or a VAT type of 0 or
            // less pushes the stepper. For example, SiteId -1 makes LoadMenuExecute return at
            // once, and then the stepper opens.
            LoadMenu.Where(_ => UserService.SiteId < 0 || _basketService.VatType <= 0).InvokeCommand(Selector);

            // Concat runs ConfigureProducts for one category at a time, so a quick second
            // selection waits until the previous category's products finish inserting before the
            // list is replaced.
            this.WhenAnyValue(x => x.SelectedCategory)
                .Where(x => x != null)
                .Select(x => Observable.FromAsync(() => ConfigureProducts(x)))
                .Concat()
                .Subscribe()
                .DisposeWith(Disposables);

            // A product tapped is handed to the site service and opens its detail page.
            Selected = ReactiveCommand.CreateFromTask(() => Navigator.Push<ProductDetailViewModel>(false));
            this.WhenAnyValue(x => x.SelectedProduct)
                .Where(x => x != null)
                .Do(x =>
                {
                    _siteService.SetSelectedProduct(x.CategoryId, x.Id, x.Description, DateTime.MinValue);
                    // Clearing the selection after handing it over lets WhenAnyValue report the
                    // same product again if it is tapped twice; the null this produces is dropped
                    // by the Where above.
                    SelectedProduct = null;
                })
                .Select(_ => Unit.Default)
                .InvokeCommand(Selected);

            ViewBasket = ReactiveCommand.CreateFromTask(() => Navigator.FromOurMenuToBasket());
            ViewMyOrders = ReactiveCommand.CreateFromTask(() => Navigator.FromOurMenuToMyOrders());
            // Each change set from the basket's product list recomputes count and price from the
            // full item list rather than applying the individual changes.
            _basketService.Products.Connect().Subscribe(_ => CheckBasket()).DisposeWith(Disposables);

            CommandExceptionHandler(LoadMenu, ViewMyOrders, Selector, Selected, ViewBasket);
            CommandExceptionHandler(LoadSite);
            CommandExceptionHandler(LoadLocation);
        }

        private async Task LoadMenuExecute()
        {
            // Skips all work when no site is chosen (id 0 or below) or the chosen site's menu is
            // already shown. For example, returning to the tab with SiteId 5 after site 5 was
            // loaded does nothing.
            if (UserService.SiteId <= 0 || _currentSiteId == UserService.SiteId)
            {
                return;
            }

            // The order matters because ConfigureCategories reads the categories filled in by the
            // menu call. If either call throws, _currentSiteId is left unchanged, so the next run
            // tries again.
            await _siteService.GetMenu();
            await _basketService.Load();
            await ConfigureCategories();
        }

        private async Task ConfigureCategories()
        {
            _currentSiteId = UserService.SiteId;

            // A fresh collection replaces the bound list through the property setter. The
            // selection is cleared, which the product subscription ignores, until a new first
            // category is picked.
            Categories = new ObservableCollection<MenuCategoryViewModel>();
            SelectedCategory = null;

            ShowCategories = _siteService.Categories.Count > 0;

            var categoryViewModels = _siteService.Categories.Items.Select(api => new MenuCategoryViewModel
            {
                Id = api.menuCategoryId,
                Description = api.description
            }).ToList();

            // With no categories the selection stays null, so no product load runs.
            if (!categoryViewModels.Any())
            {
                return;
            }

            // Categories appear 90 ms apart, so ten categories take about 900 ms before the first
            // is selected and its products start loading.
            foreach (var category in categoryViewModels)
            {
                Categories.Add(category);
                await Task.Delay(90);
            }

            SelectedCategory = Categories.FirstOrDefault();
        }

        private async Task ConfigureProducts(MenuCategoryViewModel selectedCategory)
        {
            // Products also gets a new collection. An empty product list returns before Loaded is
            // set.
            Products = new ObservableCollection<MenuProductViewModel>();

            if (selectedCategory != null)
            {
                // Products come from the menu category whose menuCategoryId equals the selected
                // Id. A missing Product gives an empty ImageUrl, and each price is formatted by
                // the currency service.
                var productViewModels = _siteService.Categories.Items.FirstOrDefault(x => x.menuCategoryId.Equals(selectedCategory.Id))
                    .menuProducts.Select(api => new MenuProductViewModel
                {
                    CategoryId = selectedCategory.Id,
                    Description = api.description,
                    Id = api.productId,
                    ImageUrl = api.Product == null ? "" : api.Product.imageUrl,
                    Price = Locator.Current.GetService<ICurrencyService>().Format(api.price)
                }).ToList();

                if (!productViewModels.Any())
                {
                    return;
                }

                foreach (var product in productViewModels)
                {
                    // The delay comes before each insert, so the first product appears 90 ms after
                    // selection and twenty products take about 1.8 s.
                    await Task.Delay(90);
                    Products.Add(product);
                }    
            }

            Loaded = true;
        }

        private void CheckBasket()
        {
            // Counts entries in the basket list, not any per-entry quantity.
            TotalBasketProducts = _basketService.Products.Items.Count();

            var currencyService = Locator.Current.GetService<ICurrencyService>();
            var productsPrice = _basketService.Products.Items.Select(x => x.ProductPrice).Sum();
            // A multiple extra adds price times quantity; any other extra adds its price once. For
            // example, products at 5.00 and 3.00 with a 0.50 multiple extra of quantity 2 and a
            // 0.75 single extra total 9.75.
            var productExtrasPrice = _basketService.Products.Items.Select(p => p.Extras.Select(e => e.IsMultiple ? e.Price * e.Quantity : e.Price).Sum()).Sum();

            BasketPrice = currencyService.Format(productsPrice + productExtrasPrice);
        }
    }
}
