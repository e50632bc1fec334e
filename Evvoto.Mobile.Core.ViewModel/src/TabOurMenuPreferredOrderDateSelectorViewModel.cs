/*
 * Shows the menu for a chosen order date. Running LoadMenu reads the date and site from the site
 * service, reloads the menu and basket, and turns the categories into one flat, indexed product
 * list. If the service still has no date afterwards, it opens the date selector. Each successful
 * LoadMenu also fetches the current site and then the user's location, whose short description is
 * joined with the site name. Choosing a category starts a product build that does nothing once
 * products exist. Choosing a product records it with the site service before its detail page
 * opens, and basket changes keep the item count and total price current.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel;
using DynamicData;
using DynamicData.Binding;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel {
    /// <summary>
    /// State lives in [Reactive] properties, so the view follows each assignment made by the menu
    /// load, selections and basket changes.
    /// </summary>
    public class TabOurMenuPreferredOrderDateSelectorViewModel : BaseTabViewModel {
        readonly ILocationService _locationService;
        readonly ISiteService _siteService;
        readonly IBasketService _basketService;
        readonly IUserService _userService;

        int _currentSiteId { get; set; }

        // Observables
        [Reactive] public ObservableCollection<MenuCategoryViewModel> Categories { get; set; }
        /// <summary>
        /// ConfigureProducts fills this list from every category; each item carries its category's
        /// position, a running index and whether it opens its category, so the view can group
        /// items.
        /// </summary>
        [Reactive] public ObservableCollection<MenuProductViewModel> Products { get; set; }
        [Reactive] public ObservableCollection<DateTime> Times { get; set; }

        [Reactive] public MenuCategoryViewModel SelectedCategory { get; set; }
        /// <summary>
        /// SelectProduct sets this back to null right after use, so tapping the same product again
        /// raises a fresh change.
        /// </summary>
        [Reactive] public MenuProductViewModel SelectedProduct { get; set; }
        /// <summary>
        /// LoadMenuContent copies this from the site service; the default value means no date, and
        /// ConfigureCategories then builds nothing.
        /// </summary>
        [Reactive] public DateTime SelectedDate { get; set; }

        [Reactive] public bool ShowCategories { get; set; }
        /// <summary>
        /// CheckBasket recomputes this and BasketPrice from the whole basket on every basket
        /// change.
        /// </summary>
        [Reactive] public int TotalBasketProducts { get; set; }
        [Reactive] public string BasketPrice { get; set; }

        [Reactive] public DateTime SelectedTime { get; set; }
        [Reactive] public bool ShowTimeSelector { get; set; }
        [Reactive] public bool ShowTimeInformation { get; set; }
        [Reactive] public bool ShowMenuCategoryInformation { get; set; }

        /// <summary>
        /// This mirrors LoadMenu.IsExecuting, which emits true when a run starts and false when it
        /// ends.
        /// </summary>
        [Reactive] public bool Loading { get; set; }
        [Reactive] public bool Loaded { get; set; }

        [Reactive] public string SiteName { get; set; }
        [Reactive] public bool CanChangeProductCategory { get; set; }

        // User interface
        readonly string StoreOpeningHoursTextSingleDay;
        readonly string StoreOpeningHoursTextMultipleDays;
        [Reactive] public string StoreInformation { get; set; }
        [Reactive] public OpeningTimesViewModel OpeningTimes { get; set; }
        [Reactive] public MenuCategoryTimesViewModel MenuCategoryTimes { get; set; }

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
        /// Any service not passed in is taken from Splat's Locator, so tests can hand in their own
        /// instances.
        /// </summary>
        public TabOurMenuPreferredOrderDateSelectorViewModel(ILocationService locationService = null, ISiteService siteService = null,
            IBasketService basketService = null, IUserService userService = null) {
            _locationService = locationService ?? Locator.Current.GetService<ILocationService>();
            _siteService     = siteService ?? Locator.Current.GetService<ISiteService>();
            _basketService   = basketService ?? Locator.Current.GetService<IBasketService>();
            _userService     = userService ?? Locator.Current.GetService<IUserService>();

            OpeningTimes      = new OpeningTimesViewModel(_siteService);
            MenuCategoryTimes = new MenuCategoryTimesViewModel();
            Categories        = new ObservableCollection<MenuCategoryViewModel>();
            Products          = new ObservableCollection<MenuProductViewModel>();
            Times             = new ObservableCollection<DateTime>();

            LoadSite     = ReactiveCommand.CreateFromTask(() => _siteService.GetCurrent());
            LoadLocation = ReactiveCommand.CreateFromTask<int, ApiLocation>(GetLocation);
            // Null locations are skipped, so LocationName keeps its last value instead of
            // clearing.
            LoadLocation.Where(x => x != null).Select(x => x.shortDescription).ToPropertyEx(this, x => x.LocationName);
            // The site result serves only as a trigger: GetLocationId ignores it and passes the
            // user's LocationId to LoadLocation.
            LoadSite.Where(x => x != null).Select(GetLocationId).InvokeCommand(LoadLocation);
            // The text is recomputed when either part changes; while one is null it interpolates
            // as empty, so a site named X alone gives " - X".
            this.WhenAnyValue(x => x.LocationName, x => x.SiteName, (location, site) => $"{location} - {site}")
                .ToPropertyEx(this, x => x.LocationAndSiteName);

            // The menu of the order date chosen, every category's products in one list; without a date the
            // order date selector opens.
            LoadMenu = ReactiveCommand.CreateFromTask(LoadMenuContent);
            LoadMenu.IsExecuting.Subscribe(SetLoading);
            // Each completed run of LoadMenu fires LoadSite, which in turn feeds LoadLocation.
            LoadMenu.InvokeCommand(LoadSite);
            Selector = ReactiveCommand.CreateFromTask(LoadSelector);
            // After a run, the selector opens if the site service's SelectedMenuDate is still the
            // default; SelectedDate is not consulted.
            LoadMenu.Where(IsMenuDateMissing).InvokeCommand(Selector);

            // Each non-null category choice starts ConfigureProducts; the subscription ends when
            // Disposables is disposed.
            this.WhenAnyValue(x => x.SelectedCategory).Where(x => x != null).Subscribe(OnCategorySelected).DisposeWith(Disposables);

            // A product tapped is handed to the site service, for the date chosen, and opens its detail page.
            Selected = ReactiveCommand.CreateFromTask(() => Navigator.Push<ProductDetailViewModel>(false));
            // Do runs SelectProduct before the navigation command; the null it writes back is
            // filtered out here.
            this.WhenAnyValue(x => x.SelectedProduct).Where(x => x != null).Do(SelectProduct).Select(_ => Unit.Default).InvokeCommand(Selected);

            ViewBasket   = ReactiveCommand.CreateFromTask(GoToBasket);
            ViewMyOrders = ReactiveCommand.CreateFromTask(() => Navigator.FromOurMenuToMyOrders());
            // Each change set from the basket cache recomputes the count and price through
            // CheckBasket.
            _basketService.Products.Connect().Subscribe(OnBasketProductsChanged).DisposeWith(Disposables);

            CommandExceptionHandler(LoadMenu, ViewMyOrders, Selector, Selected, ViewBasket);
            CommandExceptionHandler(LoadSite);
            CommandExceptionHandler(LoadLocation);
        }

        Task LoadSelector() => Navigator.Push<OrderDateSelectorViewModel>(false);

        /// <summary>
        /// This rebuilds Categories from the site service's loaded categories, and returns at once
        /// when no date is selected.
        /// </summary>
        async Task ConfigureCategories() {
            if (SelectedDate == default(DateTime))
                return;

            var day = GetDay(SelectedDate.DayOfWeek);

            _currentSiteId = _userService.SiteId;
            // Categories is emptied first, so the view shows none until the mapped list is
            // assigned below.
            Categories = new ObservableCollection<MenuCategoryViewModel>();
            ShowCategories = _siteService.Categories.Count > 0;
            
            var categories = _siteService
                .Categories
                .Items
                .Select(api => new MenuCategoryViewModel {
                    Id = api.menuCategoryId, Description = api.description,
                    Products = api.menuProducts,
                })
                .ToList();

            // With no categories, Categories stays the empty collection set above, so a later
            // ConfigureProducts adds nothing, and the no-products view is shown.
            if (!categories.Any()) {
                ShowTimeInformation = TotalBasketProducts == 0 && SelectedTime != default(DateTime);
                // Loaded is true only when no category is chosen, no products are listed and a
                // time has been chosen.
                Loaded = SelectedCategory == null && Products.Any() == false && SelectedTime != default(DateTime);
                OpeningTimes.ShowNoProducts();

                return;
            }

            Categories = new ObservableCollection<MenuCategoryViewModel>(categories);
        }

        /// <summary>
        /// The build runs once per reset: it returns while Products already holds items, and
        /// LoadMenuContent forces a rebuild by replacing Products with an empty collection.
        /// </summary>
        async Task<Unit> ConfigureProducts() {
            if (Categories == null)
                return Unit.Default;

            if (Products != null && Products.Count > 0)
                return Unit.Default;

            Products = new ObservableCollection<MenuProductViewModel>();

            // The index runs across all categories. For categories of 2 and 3 products,
            // ProductIndex goes 0 to 4, CategoryIndex is 0,0,1,1,1 and IsFirstInCategory is true
            // for indexes 0 and 2.
            var productIndex = 0;

            foreach (var category in Categories) {
                ShowMenuCategoryInformation = false;
                // A category with no products is skipped, and the build carries on with the next
                // category.
                if (category?.Products == null || !category.Products.Any())
                {
                    continue;
                }

                // Prices are formatted by the currency service, and ImageUrl is an empty string
                // when the entry has no Product.
                var categoryProducts = category.Products
                    .Select(api => new MenuProductViewModel {
                        CategoryId = category.Id,
                        Description = api.description,
                        Id = api.productId,
                        ImageUrl = api.Product == null ? "" : api.Product.imageUrl,
                        Price = Locator.Current.GetService<ICurrencyService>().Format(api.price)
                    }).ToList();

                if (!categoryProducts.Any())
                {
                    return Unit.Default;
                }

                var isFirst  = true;

                foreach (var product in categoryProducts) {
                    // Products appear one at a time: with 20 products the build waits about 1.8 s
                    // plus the final 90 ms. When LoadMenu is the caller, Loading stays true
                    // throughout.
                    await Task.Delay(90);
                    // CategoryIndex is the category's position in the Categories collection, found
                    // again for each product.
                    product.CategoryIndex     = Categories.IndexOf(category);
                    product.ProductIndex      = productIndex;
                    product.IsFirstInCategory = isFirst;

                    Products.Add(product);

                    productIndex++;
                    isFirst = false;
                }
            }

            ShowTimeInformation = TotalBasketProducts == 0 && SelectedTime != default(DateTime);
            Loaded = SelectedCategory == null && Products.Any() == false && SelectedTime != default(DateTime);

            await Task.Delay(90);
            CanChangeProductCategory = true;
            // Assigning the first category fires OnCategorySelected, whose ConfigureProducts call
            // returns at once because Products is now filled.
            SelectedCategory         = Categories.FirstOrDefault();

            return Unit.Default;
        }

        void CheckBasket() {
            TotalBasketProducts = _basketService.Products.Items.Count();

            var currencyService = Locator.Current.GetService<ICurrencyService>();
            var productCost = _basketService.Products.Items.Sum(x => x.ProductPrice);
            // An extra with IsMultiple false counts its price once, whatever its Quantity; an
            // extra with IsMultiple true counts price times quantity. An extra at 0.50 with
            // quantity 3 adds 0.50 or 1.50.
            var extraCost   = _basketService.Products.Items.Sum(p => p.Extras.Sum(e => !e.IsMultiple ? e.Price : e.Price * e.Quantity));

            BasketPrice = currencyService.Format(productCost + extraCost);
            // The time information shows only while the basket is empty and a time has been
            // chosen.
            ShowTimeInformation = TotalBasketProducts == 0 && SelectedTime != default(DateTime);
        }

        void ConfigureTimes() {
            Times = new ObservableCollection<DateTime>(_siteService.OrderSlots.Where(t => t > DateTime.Now).ToList());

            ShowTimeSelector = string.IsNullOrEmpty(_basketService.PreferredTime) && _basketService.VatType > 0 && Times.Any();
            if (!Times.Any()) {
                OpeningTimes.ShowOpeningTimes();
            }
        }

        /// <summary>
        /// Monday maps to 1 through Sunday to 7; any other value gives 0.
        /// </summary>
        int GetDay(DayOfWeek day) {
            switch (day) {
                case DayOfWeek.Friday:
                    return 5;

                case DayOfWeek.Monday:
                    return 1;

                case DayOfWeek.Saturday:
                    return 6;

                case DayOfWeek.Sunday:
                    return 7;

                case DayOfWeek.Thursday:
                    return 4;

                case DayOfWeek.Tuesday:
                    return 2;

                case DayOfWeek.Wednesday:
                    return 3;
            }

            return 0;
        }

        /// <summary>
        /// While a category is selected the method returns at once, so a built menu stays in place;
        /// SelectedCategory must be null for LoadMenu to reload.
        /// </summary>
        async Task LoadMenuContent() {
            if (SelectedCategory != null)
                return;

            SelectedDate = _siteService.SelectedMenuDate;

            Categories       = new ObservableCollection<MenuCategoryViewModel>();
            SelectedCategory = null;
            ShowCategories   = false;
            // SiteName comes from its own GetCurrent call, apart from the LoadSite command.
            SiteName         = (await _siteService.GetCurrent()).description;
            Products         = new ObservableCollection<MenuProductViewModel>();
            

            // The menu and basket are reloaded whenever the user has a site. ConfigureCategories
            // records that site in _currentSiteId.
            if (_userService.SiteId > 0) {
                // The menu and then the basket are awaited before ConfigureCategories reads the
                // site service's categories.
                await _siteService.GetMenu(default(DateTime));
                await _basketService.Load();

                await ConfigureCategories();
                await ConfigureProducts();

                SelectedCategory = Categories.FirstOrDefault();
            }
        }

        void SetLoading(bool x) => Loading = x;

        /// <summary>
        /// Reading the service rather than SelectedDate picks up a date set elsewhere since the
        /// last load.
        /// </summary>
        bool IsMenuDateMissing(Unit x) => _siteService.SelectedMenuDate == default(DateTime);

        Task<ApiLocation> GetLocation(int id) => _locationService.Get(id);

        /// <summary>
        /// The site argument is ignored; only the user's LocationId is used.
        /// </summary>
        int GetLocationId(ApiSite x) => _userService.LocationId;

        async Task GoToBasket() {
            await Navigator.FromOurMenuToBasket();
        }

        void SelectProduct(MenuProductViewModel product) {
            // The product's category, id and description go to the site service together with the
            // date this menu was loaded for.
            _siteService.SetSelectedProduct(product.CategoryId, product.Id, product.Description, SelectedDate);
            SelectedProduct = null;
        }

        /// <summary>
        /// This runs outside any command, so building products from here does not change Loading.
        /// </summary>
        async void OnCategorySelected(MenuCategoryViewModel x) => await ConfigureProducts();


        /// <summary>
        /// The change set's content is ignored; CheckBasket recomputes everything from the whole
        /// basket.
        /// </summary>
        void OnBasketProductsChanged(IChangeSet<BasketProduct, string> x) => CheckBasket();
    }
}
