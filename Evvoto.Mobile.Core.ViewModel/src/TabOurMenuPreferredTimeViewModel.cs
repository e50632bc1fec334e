/*
 * Drives a menu tab where the customer picks an order time and then browses that time's menu
 * categories and products. Each LoadMenu run clears the menu state and reloads the menu and basket
 * when the user's site has changed. It then opens the order stepper when the site id is negative,
 * and replays the basket's stored preferred time through SelectPreferredTime when one is stored.
 * Picking a time fetches that time's menu, fills Categories one by one and selects the first, and
 * that selection drives ConfigureCategoryProducts to fill Products. Basket changes recompute the
 * item count and price shown, and the site and location names are reloaded after every menu load.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using DynamicData;
using DynamicData.Binding;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class TabOurMenuPreferredTimeViewModel : BaseTabViewModel
    {
        private readonly ILocationService _locationService;
        private readonly ISiteService _siteService;
        private readonly IBasketService _basketService;
        private readonly string timeSelectionMessage;
        private readonly string timeNotAvailableMessage;
        private readonly string multiTimeSelectionMessage;
        private ObservableCollection<MenuCategoryViewModel> categories;
        private ObservableCollection<MenuProductViewModel> products;
        private ObservableCollection<DateTime> times;
        private MenuCategoryViewModel selectedCategory;
        private MenuProductViewModel selectedProduct;
        private bool showCategories;
        private int totalBasketProducts;
        private string basketPrice;
        private DateTime selectedTime;
        private bool showTimeSelector;
        private bool showTimeInformation;
        private bool showMenuCategoryInformation;
        private bool loading;
        private bool loaded;
        private bool canChangeProductCategory;
        private OpeningTimesViewModel openingTimes;
        private MenuCategoryTimesViewModel menuCategoryTimes;
        /// <summary>
        /// Site id the categories were last built for; ReloadMenu compares it with
        /// UserService.SiteId to decide whether the menu must be fetched again.
        /// </summary>
        private int _currentSiteId;
        private ObservableAsPropertyHelper<string> siteName;
        private ObservableAsPropertyHelper<string> locationName;
        private ObservableAsPropertyHelper<string> locationAndSiteName;

        public ReactiveCommand<Unit, Unit> LoadMenu { get; }

        public ReactiveCommand<Unit, ApiSite> LoadSite { get; }

        public ReactiveCommand<int, ApiLocation> LoadLocation { get; }

        public ReactiveCommand<Unit, Unit> ViewMyOrders { get; }

        public ReactiveCommand<Unit, Unit> Selector { get; }

        public ReactiveCommand<Unit, Unit> Selected { get; }

        public ReactiveCommand<Unit, Unit> ViewBasket { get; }

        public ReactiveCommand<Unit, Unit> ChangeSelectorVisibility { get; }

        public ReactiveCommand<Unit, Unit> ShowSelector { get; }

        public ReactiveCommand<DateTime, Unit> SelectPreferredTime { get; }

        public ReactiveCommand<MenuCategoryViewModel, Unit> ConfigureCategoryProducts { get; }

        public ObservableCollection<MenuCategoryViewModel> Categories { get => categories; set => this.RaiseAndSetIfChanged(ref categories, value); }

        public ObservableCollection<MenuProductViewModel> Products { get => products; set => this.RaiseAndSetIfChanged(ref products, value); }

        public ObservableCollection<DateTime> Times { get => times; set => this.RaiseAndSetIfChanged(ref times, value); }

        public MenuCategoryViewModel SelectedCategory { get => selectedCategory; set => this.RaiseAndSetIfChanged(ref selectedCategory, value); }

        public MenuProductViewModel SelectedProduct { get => selectedProduct; set => this.RaiseAndSetIfChanged(ref selectedProduct, value); }

        public bool ShowCategories { get => showCategories; set => this.RaiseAndSetIfChanged(ref showCategories, value); }

        public int TotalBasketProducts { get => totalBasketProducts; set => this.RaiseAndSetIfChanged(ref totalBasketProducts, value); }

        public string BasketPrice { get => basketPrice; set => this.RaiseAndSetIfChanged(ref basketPrice, value); }

        public DateTime SelectedTime { get => selectedTime; set => this.RaiseAndSetIfChanged(ref selectedTime, value); }

        public bool ShowTimeSelector { get => showTimeSelector; set => this.RaiseAndSetIfChanged(ref showTimeSelector, value); }

        public bool ShowTimeInformation { get => showTimeInformation; set => this.RaiseAndSetIfChanged(ref showTimeInformation, value); }

        public bool ShowMenuCategoryInformation { get => showMenuCategoryInformation; set => this.RaiseAndSetIfChanged(ref showMenuCategoryInformation, value); }

        public bool Loading { get => loading; set => this.RaiseAndSetIfChanged(ref loading, value); }

        public bool Loaded { get => loaded; set => this.RaiseAndSetIfChanged(ref loaded, value); }

        public bool CanChangeProductCategory { get => canChangeProductCategory; set => this.RaiseAndSetIfChanged(ref canChangeProductCategory, value); }

        public OpeningTimesViewModel OpeningTimes { get => openingTimes; set => this.RaiseAndSetIfChanged(ref openingTimes, value); }

        public MenuCategoryTimesViewModel MenuCategoryTimes { get => menuCategoryTimes; set => this.RaiseAndSetIfChanged(ref menuCategoryTimes, value); }

        /// <summary>
        /// Null until the helper is created in the constructor; afterwards it holds the description
        /// of the last non-null site LoadSite returned.
        /// </summary>
        public string SiteName => siteName?.Value;

        public string LocationName => locationName?.Value;

        /// <summary>
        /// Joins the two names as "location - site", so locations "Main" and site "North" give
        /// "Main - North"; while either is still null it is interpolated as empty text.
        /// </summary>
        public string LocationAndSiteName => locationAndSiteName?.Value;

        public TabOurMenuPreferredTimeViewModel(ILocationService locationService = null, ISiteService siteService = null, IBasketService basketService = null)
        {
            // Each service can be passed in, and otherwise it is resolved from the Splat locator.
            _locationService = locationService ?? Locator.Current.GetService<ILocationService>();
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();

            OpeningTimes = new OpeningTimesViewModel(_siteService);
            MenuCategoryTimes = new MenuCategoryTimesViewModel();
            Categories = new ObservableCollection<MenuCategoryViewModel>();
            Products = new ObservableCollection<MenuProductViewModel>();
            Times = new ObservableCollection<DateTime>();

            LoadSite = ReactiveCommand.CreateFromTask(() => _siteService.GetCurrent());
            siteName = LoadSite.Where(x => x != null).Select(x => x.description).ToProperty(this, x => x.SiteName);
            LoadLocation = ReactiveCommand.CreateFromTask<int, ApiLocation>(DoRequestLocation);
            locationName = LoadLocation.Where(x => x != null).Select(x => x.shortDescription).ToProperty(this, x => x.LocationName);
            // Every non-null site loads the location from UserService.LocationId rather than from
            // the site itself.
            LoadSite.Where(x => x != null).Select(GetCurrentLocationId).InvokeCommand(LoadLocation);
            locationAndSiteName = this.WhenAnyValue(x => x.LocationName, x => x.SiteName, (location, site) => $"{location} - {site}")
                .ToProperty(this, x => x.LocationAndSiteName);

            // The menu tab loads its menu each time it shows: without a site the order stepper opens; the
            // times are offered once the site has changed; with a preferred time, that time's menu loads.
            LoadMenu = ReactiveCommand.CreateFromTask(ReloadMenu);
            // LoadMenu, SelectPreferredTime and ConfigureCategoryProducts all write the same
            // Loading flag, so the most recent change of any of them decides what is shown.
            LoadMenu.IsExecuting.Subscribe(OnNextLoading);
            // LoadMenu emits only after ReloadMenu finishes, so the site and location names
            // refresh after every menu load.
            LoadMenu.InvokeCommand(LoadSite);
            Selector = ReactiveCommand.CreateFromTask(() => Navigator.Push<OrderStepperViewModel>(false));
            LoadMenu.Where(IsSiteNotSelected).InvokeCommand(Selector);
            SelectPreferredTime = ReactiveCommand.CreateFromTask<DateTime, Unit>(OnNextSelected);
            SelectPreferredTime.IsExecuting.Subscribe(OnNextLoading);
            // ReloadMenu resets SelectedTime to default unless a category is already selected. In
            // that case a stored time equal to the current one is filtered out here, and the menu
            // is not fetched again.
            LoadMenu.Where(OnNextPreferredTimeAvailable).Select(GetPreferredTime).Where(time => time != SelectedTime).InvokeCommand(SelectPreferredTime);

            ConfigureCategoryProducts = ReactiveCommand.CreateFromTask<MenuCategoryViewModel, Unit>(ConfigureProducts);
            ConfigureCategoryProducts.IsExecuting.Subscribe(OnNextProductsLoading);
            // ConfigureCategories sets SelectedCategory to the first category, so filling the
            // categories also triggers loading that category's products.
            this.WhenAnyValue(x => x.SelectedCategory).Where(x => x != null).InvokeCommand(ConfigureCategoryProducts);

            // A product tapped is handed to the site service and opens its detail page.
            Selected = ReactiveCommand.CreateFromTask(() => Navigator.Push<ProductDetailViewModel>(false));
            // The Do step stores the product in the site service before Selected navigates.
            // Resetting SelectedProduct to null emits a null that the Where drops, and it lets the
            // same product be tapped again.
            this.WhenAnyValue(x => x.SelectedProduct)
                .Where(x => x != null)
                .Do(OnNextSelectedProduct)
                .Select(_ => Unit.Default)
                .InvokeCommand(Selected);

            ViewBasket = ReactiveCommand.CreateFromTask(RequestMenu);
            ViewMyOrders = ReactiveCommand.CreateFromTask(() => Navigator.FromOurMenuToMyOrders());
            ChangeSelectorVisibility = ReactiveCommand.Create(OnNextShowSelector);
            ShowSelector = ReactiveCommand.Create(OnNextSelector);
            // A time picked closes the time selector.
            SelectPreferredTime.Where(_ => ShowTimeSelector).Select(_ => Unit.Default).InvokeCommand(ChangeSelectorVisibility);

            // Any change to the basket's products recomputes the count and price, and the
            // subscription ends with the view model's Disposables.
            _basketService.Products.Connect().Subscribe(OnNextBasketChanged).DisposeWith(Disposables);

            // All eleven commands created above are routed to CommandExceptionHandler.
            CommandExceptionHandler(LoadMenu, Selector, Selected, ViewBasket, ViewMyOrders, ChangeSelectorVisibility, ShowSelector);
            CommandExceptionHandler(LoadSite);
            CommandExceptionHandler(LoadLocation);
            CommandExceptionHandler(SelectPreferredTime);
            CommandExceptionHandler(ConfigureCategoryProducts);
        }

        private async Task ConfigureCategories()
        {
            // With no time chosen there is no time-specific menu to show, so nothing is built.
            if (SelectedTime == default)
            {
                return;
            }

            _currentSiteId = UserService.SiteId;

            Categories = new ObservableCollection<MenuCategoryViewModel>();
            // Clearing the selection first lets re-selecting the same first category raise a
            // change and reload its products.
            SelectedCategory = null;
            ShowCategories = _siteService.Categories.Count > 0;

            var newItems = _siteService.Categories.Items.Select(api => new MenuCategoryViewModel
            {
                Id = api.menuCategoryId,
                Description = api.description,
            }).ToList();

            // With no categories for the chosen time, the tab shows the time information (only
            // when the basket is empty) and the no-products message instead.
            if (!newItems.Any())
            {
                ShowTimeInformation = TotalBasketProducts == 0 && SelectedTime != default;
                // SelectedCategory was cleared above, so Loaded is true here when Products is
                // empty and a time is set.
                Loaded = SelectedCategory == null && !Products.Any() && SelectedTime != default;

                OpeningTimes.ShowNoProducts();

                return;
            }

            foreach (var item in newItems)
            {
                Categories.Add(item);
                // Each category waits 90 ms before the next is added, so five categories take
                // about 450 ms to appear one after another.
                await Task.Delay(90);
            }

            // Returns null when Categories is empty, and the null is not passed on to
            // ConfigureCategoryProducts.
            SelectedCategory = Categories.FirstOrDefault();
        }

        private async Task<Unit> ConfigureProducts(MenuCategoryViewModel selectedCategory)
        {
            // Category changes are blocked while products are added, and every path that finishes
            // the category sets this back to true.
            CanChangeProductCategory = false;
            // A new collection replaces the old one, so the view drops the previous category's
            // products at once.
            Products = new ObservableCollection<MenuProductViewModel>();

            if (!(selectedCategory is null))
            {
                // FirstOrDefault can return null when the id is not in the site categories, so
                // the available check below tests category for null first.
                var category = _siteService.Categories.Items.FirstOrDefault(x => x.menuCategoryId.Equals(selectedCategory.Id));

                // A category that exists but is marked unavailable shows its times through
                // MenuCategoryTimes instead of its products.
                if (category != null && !category.available)
                {
                    MenuCategoryTimes.SelectedCategory = category;

                    CanChangeProductCategory = true;
                    ShowMenuCategoryInformation = true;

                    return Unit.Default;
                }

                ShowMenuCategoryInformation = false;

                // A missing category or one without products ends with an empty list and lets the
                // category change again.
                if (category?.menuProducts == null || !category.menuProducts.Any())
                {
                    CanChangeProductCategory = true;
                    return Unit.Default;
                }

                var newItems = category.menuProducts.Select(api => new MenuProductViewModel
                {
                    CategoryId = selectedCategory.Id,
                    Description = api.description,
                    Id = api.productId,
                    Calories = string.Format("{0} kcal", api.calories),
                    ImageUrl = api.Product == null ? "" : api.Product.imageUrl,
                    PrepTime = api.Product?.prepTime ?? 0,
                    Price = Locator.Current.GetService<ICurrencyService>().Format(api.price),
                }).ToList();

                if (!newItems.Any())
                {
                    CanChangeProductCategory = true;
                    return Unit.Default;
                }

                foreach (var product in newItems)
                {
                    // Each product waits 90 ms before it is added, so products appear one at a
                    // time.
                    await Task.Delay(90);
                    Products.Add(product);
                }
            }

            ShowTimeInformation = TotalBasketProducts == 0 && SelectedTime != default;
            // This reads the SelectedCategory property and not the parameter, so Loaded stays
            // false while any category is selected.
            Loaded = SelectedCategory == null && !Products.Any() && SelectedTime != default;

            CanChangeProductCategory = true;

            return Unit.Default;
        }

        private Task<ApiLocation> DoRequestLocation(int id)
        {
            return _locationService.Get(id);
        }

        private int GetCurrentLocationId(ApiSite x)
        {
            // The site argument is not read, and the id always comes from UserService.
            return UserService.LocationId;
        }

        private async Task RequestMenu()
        {
            // An unset SelectedTime is DateTime.MinValue and also counts as past. So when the flag
            // is on, an unset or expired time shows the alert, refreshes the slots and opens the
            // selector, and the basket does not open.
            if (AppConfig.PreferredTimeCollectionEnabled && SelectedTime < DateTime.Now)
            {
                var interaction = new InteractionConfiguration
                {
                    Cancel = "Alert.YES".Translate(),
                    InteractionType = InteractionType.Alert,
                    Message = "Your selected time is not available.\n\nPlease select a new order time."
                };

                await UserInteraction.Handle(interaction);

                ConfigureTimes();
                ShowTimeSelector = true;

                return;
            }

            await Navigator.FromOurMenuToBasket();
        }

        private void CheckBasket()
        {
            // Count and price are both recomputed from the full basket on every change, not from
            // the change set.
            TotalBasketProducts = _basketService.Products.Items.Count();

            var currencyService = Locator.Current.GetService<ICurrencyService>();

            var basketProductsPrice = _basketService.Products.Items.Select(x => x.ProductPrice).Sum();
            // Each product's extras are summed: a non-multiple extra counts its price once, and a
            // multiple one counts price times quantity. A 5.00 product with a 1.00 multiple extra
            // of quantity 3 totals 8.00.
            var basketExtrasPrice = _basketService.Products.Items.Select(p =>
                    p.Extras.Select(e => !e.IsMultiple ? e.Price : (e.Price * e.Quantity)).Sum())
                .Sum();

            BasketPrice = currencyService.Format(basketProductsPrice + basketExtrasPrice);
            // Time information shows only while the basket is empty and a time has been chosen.
            ShowTimeInformation = TotalBasketProducts == 0 && SelectedTime != default;
        }

        private void ConfigureTimes()
        {
            // Only slots after the current moment are offered, so the list shrinks as slots pass.
            Times = new ObservableCollection<DateTime>(_siteService.OrderSlots.Where(t => t > DateTime.Now).ToList());

            // With a preferred time already stored in the basket, the selector stays closed even
            // when slots exist.
            ShowTimeSelector = string.IsNullOrEmpty(_basketService.PreferredTime) && Times.Any();

            if (!Times.Any())
            {
                // No future slots left, so opening times are shown in place of a selector.
                OpeningTimes.ShowOpeningTimes();
            }
        }

        private void OnNextSelectedCategory(Unit unit)
        {
            SelectedCategory = null;
        }

        private void OnNextShowSelector()
        {
            // An expired selected time refreshes the slot list before the selector is shown.
            if (SelectedTime < DateTime.Now)
            {
                ConfigureTimes();
            }

            // While a preferred time is stored, a closed selector is not opened here, though an
            // open one can still be closed.
            if (!string.IsNullOrEmpty(_basketService.PreferredTime) && !ShowTimeSelector)
            {
                return;
            }

            ShowTimeSelector = !ShowTimeSelector;
        }

        private void OnNextSelector()
        {
            // Unlike OnNextShowSelector, this opens the selector even when the basket holds a
            // preferred time.
            if (SelectedTime < DateTime.Now)
            {
                ConfigureTimes();
            }

            ShowTimeSelector = true;
        }

        private async Task<Unit> OnNextSelected(DateTime time)
        {
            OpeningTimes.Hide();

            // SelectedTime must be set before ConfigureCategories, which returns without building
            // anything while it is default.
            SelectedTime = time;

            _basketService.SetPreferredTime(time);

            // The site service's categories must hold this time's menu before ConfigureCategories
            // reads them.
            await _siteService.GetMenu(time);
            await ConfigureCategories();

            return Unit.Default;
        }

        private void OnNextLoading(bool x)
        {
            Loading = x;
        }

        private async Task ReloadMenu()
        {
            // With a category already selected the current menu is kept, and SelectedTime is not
            // reset.
            if (SelectedCategory != null)
            {
                return;
            }

            OpeningTimes.Hide();

            SelectedTime = default;
            ShowTimeSelector = false;
            ShowTimeInformation = false;

            Categories = new ObservableCollection<MenuCategoryViewModel>();
            SelectedCategory = null;
            ShowCategories = false;
            Products = new ObservableCollection<MenuProductViewModel>();

            // A positive site id that differs from the one the categories were built for fetches
            // the default menu and reloads the basket. SelectedTime was just reset, so
            // ConfigureCategories returns at its first check, and _currentSiteId stays unchanged
            // until a time is picked.
            if (UserService.SiteId > 0 && _currentSiteId != UserService.SiteId)
            {
                await _siteService.GetMenu(default);
                await _basketService.Load();
                await ConfigureCategories();
                ConfigureTimes();

                // Loaded is true only when no future order slots remain.
                Loaded = !Times.Any();

                return;
            }

            if (Categories != null && Categories.Any())
            {
                SelectedCategory = Categories.FirstOrDefault();
            }
        }

        private void OnNextProductsLoading(bool x)
        {
            Loading = x;
        }

        private bool IsSiteNotSelected(Unit x)
        {
            // Only a negative site id opens the order stepper.
            return UserService.SiteId < 0;
        }

        private bool OnNextPreferredTimeAvailable(Unit x)
        {
            // Non-empty stored text is taken to mean the basket holds a preferred time, which
            // LoadMenu then replays.
            return !string.IsNullOrEmpty(_basketService.PreferredTime);
        }

        private DateTime GetPreferredTime(Unit x)
        {
            // The stored text is parsed with DateTime.Parse under the current culture, and text it
            // cannot read throws.
            return DateTime.Parse(_basketService.PreferredTime);
        }

        private void OnNextSelectedProduct(MenuProductViewModel product)
        {
            // The fourth argument is passed as its type's default value.
            _siteService.SetSelectedProduct(product.CategoryId, product.Id, product.Description, default);

            SelectedProduct = null;
        }

        private void OnNextBasketChanged(IChangeSet<BasketProduct, string> x)
        {
            // The change set itself is not read; CheckBasket recomputes from the whole basket.
            CheckBasket();
        }
    }
}
