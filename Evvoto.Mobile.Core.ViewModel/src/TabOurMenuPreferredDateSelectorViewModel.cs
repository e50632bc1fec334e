/*
 * Drives a menu tab for one chosen delivery date. It loads the current site and its location for a
 * header, fetches the menu for the site service's selected delivery date, lists the categories
 * offered on that weekday, and lists products whenever a category is selected. LoadMenu runs
 * LoadMenuExecute, and its completion triggers LoadSite, which in turn feeds
 * UserService.LocationId into LoadLocation; if no date was set, LoadMenu also pushes the date
 * selector. Assigning SelectedCategory invokes ConfigureCategoryProducts, so the last step of
 * LoadMenuExecute is what starts product loading. Basket changes recompute the item count and
 * total price.
 */
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class TabOurMenuPreferredDateSelectorViewModel : BaseTabViewModel
    {
        private readonly ILocationService _locationService;
        private readonly ISiteService _siteService;
        private readonly IBasketService _basketService;
        /// <summary>
        /// Set from UserService.SiteId each time ConfigureCategories rebuilds the list.
        /// </summary>
        private int _currentSiteId { get; set; }

        private readonly string _primaryText;
        private readonly string _secondaryText;

        /// <summary>
        /// Replaced by a new empty collection on every ConfigureCategories run, then filled one
        /// item at a time.
        /// </summary>
        [Reactive]
        public System.Collections.ObjectModel.ObservableCollection<MenuCategoryViewModel> Categories { get; set; }

        /// <summary>
        /// Replaced by a new collection at the start of both LoadMenuExecute and ConfigureProducts.
        /// </summary>
        [Reactive]
        public System.Collections.ObjectModel.ObservableCollection<MenuProductViewModel> Products { get; set; }

        [Reactive]
        public System.Collections.ObjectModel.ObservableCollection<DateTime> Times { get; set; }

        /// <summary>
        /// Any non-null value runs ConfigureCategoryProducts; the null set by ConfigureCategories
        /// triggers nothing.
        /// </summary>
        [Reactive]
        public MenuCategoryViewModel SelectedCategory { get; set; }

        /// <summary>
        /// Reset to null straight after being handled, so tapping the same product again changes
        /// the value and fires once more.
        /// </summary>
        [Reactive]
        public MenuProductViewModel SelectedProduct { get; set; }

        [Reactive]
        public System.Collections.ObjectModel.ObservableCollection<MenuGroupedProductViewModel> ProductGrouping { get; set; }

        /// <summary>
        /// default(DateTime) means no date is chosen; LoadMenu, its Selector pipeline and
        /// ConfigureCategories all test for it.
        /// </summary>
        [Reactive]
        public DateTime SelectedDate { get; set; }

        [Reactive]
        public bool ShowCategories { get; set; }

        [Reactive]
        public int TotalBasketProducts { get; set; }

        [Reactive]
        public string BasketPrice { get; set; }

        [Reactive]
        public DateTime SelectedTime { get; set; }

        [Reactive]
        public bool ShowTimeSelector { get; set; }

        [Reactive]
        public bool ShowTimeInformation { get; set; }

        [Reactive]
        public bool ShowMenuCategoryInformation { get; set; }

        [Reactive]
        public bool Loading { get; set; }

        [Reactive]
        public bool Loaded { get; set; }

        [Reactive]
        public string SiteName { get; set; }

        [Reactive]
        public bool CanChangeProductCategory { get; set; }

        [Reactive]
        public string StoreInformation { get; set; }

        [Reactive]
        public OpeningTimesViewModel OpeningTimes { get; set; }

        [Reactive]
        public MenuCategoryTimesViewModel MenuCategoryTimes { get; set; }

        readonly ObservableAsPropertyHelper<string> _locationName;
        public string LocationName => _locationName?.Value;

        /// <summary>
        /// Both inputs start null, so the combined text reads " - " until each arrives; location
        /// "North" and site "Cafe" give "North - Cafe".
        /// </summary>
        readonly ObservableAsPropertyHelper<string> _locationAndSiteName;
        public string LocationAndSiteName => _locationAndSiteName?.Value;

        public ReactiveCommand<Unit, Unit> LoadMenu { get; }

        public ReactiveCommand<Unit, ApiSite> LoadSite { get; }

        public ReactiveCommand<int, ApiLocation> LoadLocation { get; }

        public ReactiveCommand<Unit, Unit> ViewMyOrders { get; }

        public ReactiveCommand<Unit, Unit> Selector { get; }

        public ReactiveCommand<Unit, Unit> Selected { get; }

        public ReactiveCommand<Unit, Unit> ViewBasket { get; }

        public ReactiveCommand<MenuCategoryViewModel, Unit> ConfigureCategoryProducts { get; }

        /// <summary>
        /// Any service not passed in is resolved from Splat's Locator.Current.
        /// </summary>
        public TabOurMenuPreferredDateSelectorViewModel(ILocationService locationService = null, ISiteService siteService = null, IBasketService basketService = null)
        {
            _locationService = locationService ?? Locator.Current.GetService<ILocationService>();
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();

            // Opening times share the same site service as the menu.
            OpeningTimes = new OpeningTimesViewModel(_siteService);
            MenuCategoryTimes = new MenuCategoryTimesViewModel();
            Categories = new System.Collections.ObjectModel.ObservableCollection<MenuCategoryViewModel>();
            Products = new System.Collections.ObjectModel.ObservableCollection<MenuProductViewModel>();
            Times = new System.Collections.ObjectModel.ObservableCollection<DateTime>();

            LoadSite = ReactiveCommand.CreateFromTask(() => _siteService.GetCurrent());
            LoadSite.Where(x => x != null).Subscribe(x => SiteName = x.description);
            LoadLocation = ReactiveCommand.CreateFromTask<int, ApiLocation>(id => _locationService.Get(id));
            _locationName = LoadLocation.Where(x => x != null).Select(x => x.shortDescription).ToProperty(this, x => x.LocationName);
            // The location id comes from UserService, not from the returned site; a null site
            // loads no location.
            LoadSite.Where(x => x != null).Select(_ => UserService.LocationId).InvokeCommand(LoadLocation);
            _locationAndSiteName = this.WhenAnyValue(x => x.LocationName, x => x.SiteName, (location, site) => $"{location} - {site}")
                .ToProperty(this, x => x.LocationAndSiteName);

            // The menu of the delivery date chosen, opening at the category chosen; without a date the delivery
            // date selector opens.
            LoadMenu = ReactiveCommand.CreateFromTask(LoadMenuExecute);
            // Loading mirrors LoadMenu.IsExecuting; product filling runs under
            // ConfigureCategoryProducts and is not covered by this flag.
            LoadMenu.IsExecuting.Subscribe(x => Loading = x);
            // LoadMenu emits after every run, including the early return with no date, so the
            // header is always refreshed.
            LoadMenu.InvokeCommand(LoadSite);
            Selector = ReactiveCommand.CreateFromTask(() => Navigator.Push<DeliveryDateSelectorViewModel>(false));
            // The filter reads SelectedDate after LoadMenuExecute has copied it from the site
            // service, so an unset delivery date opens the selector.
            LoadMenu.Where(_ => SelectedDate == default(DateTime)).InvokeCommand(Selector);

            ConfigureCategoryProducts = ReactiveCommand.CreateFromTask<MenuCategoryViewModel, Unit>(ConfigureProducts);
            this.WhenAnyValue(x => x.SelectedCategory).Where(x => x != null).InvokeCommand(ConfigureCategoryProducts);

            // A product tapped is handed to the site service, for the date chosen, and opens its detail page.
            Selected = ReactiveCommand.CreateFromTask(() => Navigator.Push<ProductDetailViewModel>(false));
            this.WhenAnyValue(x => x.SelectedProduct)
                .Where(x => x != null)
                .Do(x =>
                {
                    // The site service stores the product with the current date so the detail page
                    // can read it after navigation.
                    _siteService.SetSelectedProduct(x.CategoryId, x.Id, x.Description, SelectedDate);
                    SelectedProduct = null;
                })
                .Select(_ => Unit.Default)
                .InvokeCommand(Selected);

            ViewBasket = ReactiveCommand.CreateFromTask(() => Navigator.FromOurMenuToBasket());
            ViewMyOrders = ReactiveCommand.CreateFromTask(() => Navigator.FromOurMenuToMyOrders());
            // Recomputes the basket summary on each change set from the basket's product list.
            _basketService.Products.Connect().Subscribe(_ => CheckBasket());

            // Exceptions from each command are routed to the shared handler instead of surfacing
            // unobserved.
            this.CommandExceptionHandler(LoadMenu, ViewMyOrders, Selector, Selected, ViewBasket);
            this.CommandExceptionHandler(LoadSite);
            this.CommandExceptionHandler(LoadLocation);
            this.CommandExceptionHandler(ConfigureCategoryProducts);
        }

        #region Methods

        private async Task LoadMenuExecute()
        {
            // The date is taken from the site service, not from this view model's own state.
            SelectedDate = _siteService.SelectedDeliveryDate;
            if (SelectedDate == default(DateTime))
            {
                return;
            }

            // Cleared before awaiting GetMenu so products from a previous date are not left on
            // screen.
            Products = new System.Collections.ObjectModel.ObservableCollection<MenuProductViewModel>();
            await _siteService.GetMenu(SelectedDate);
            // GetMenu must finish first, since categories are built from _siteService.Categories,
            // which it fills.
            await ConfigureCategories();
            // Falls back to the first category when the initial one is null or not offered that
            // day; with initial id 5 and categories [3, 5] it picks 5, with id 9 it picks 3, and
            // with no categories it stays null.
            SelectedCategory = Categories.FirstOrDefault(x => x.Id == _siteService.InitialDeliveryCategory?.menuCategoryId) ?? Categories.FirstOrDefault();
        }

        private async Task ConfigureCategories()
        {
            if (SelectedDate == default(DateTime)) return;

            // Converts to the Sunday=1 … Saturday=7 numbering of menuCategoryTimes; DayOfWeek
            // itself has Sunday=0, so passing it directly would mismatch every day.
            int dayOfWeek = this.GetDay(SelectedDate.DayOfWeek);

            this._currentSiteId = UserService.SiteId;

            this.Categories = new System.Collections.ObjectModel.ObservableCollection<MenuCategoryViewModel>();
            this.SelectedCategory = null;

            // Counts all site categories, not the ones filtered for the day, so this can be true
            // while the list below is empty.
            this.ShowCategories = this._siteService.Categories.Count > 0;

            // A category is kept when any of its time entries has the matching day; a Wednesday
            // date looks for day 4.
            List<MenuCategoryViewModel> categories = this._siteService.Categories.Items.Where(x => x.menuCategoryTimes.Any(day => day.dayOfWeek == dayOfWeek)).Select(api => new MenuCategoryViewModel
            {
                Id = api.menuCategoryId,
                Description = api.description
            }).ToList();

            if (!categories.Any())
            {
                // With no categories for the day, time information shows only when the basket is
                // empty and a time has been chosen.
                this.ShowTimeInformation = this.TotalBasketProducts == 0 && this.SelectedTime != default(DateTime);
                this.Loaded = this.SelectedCategory == null && !this.Products.Any() && this.SelectedTime != default(DateTime);
                this.OpeningTimes.ShowNoProducts();
            }
            else
            {
                foreach (var category in categories)
                {
                    this.Categories.Add(category);
                    // Each add is followed by a 90 ms wait, so ten categories take about 0.9 s
                    // before LoadMenuExecute selects one.
                    await Task.Delay(90);
                }
            }
        }

        private async Task<Unit> ConfigureProducts(MenuCategoryViewModel selectedCategory)
        {
            this.Products = new System.Collections.ObjectModel.ObservableCollection<MenuProductViewModel>();

            if (selectedCategory != null)
            {
                // The products are looked up by id in the site service's own categories, not in
                // the view model copy.
                var category = this._siteService.Categories.Items.FirstOrDefault(x => x.menuCategoryId.Equals(selectedCategory.Id));

                this.ShowMenuCategoryInformation = false;

                // A missing category or one with no products returns early, leaving Loaded and
                // ShowTimeInformation unchanged; category changes are allowed again.
                if (category?.menuProducts == null || !category.menuProducts.Any())
                {
                    this.CanChangeProductCategory = true;
                    return Unit.Default;
                }

                List<MenuProductViewModel> products = category.menuProducts.Select(api => new MenuProductViewModel
                {
                    CategoryId = selectedCategory.Id,
                    Description = api.description,
                    Id = api.productId,
                    ImageUrl = api.Product == null ? "" : api.Product.imageUrl,
                    Price = Locator.Current.GetService<ICurrencyService>().Format(api.price)
                }).ToList();

                if (!products.Any())
                {
                    return Unit.Default;
                }

                foreach (var product in products)
                {
                    // The wait comes before each add, so n products appear over about n × 90 ms,
                    // followed by one more 90 ms wait before category changes are re-enabled.
                    await Task.Delay(90);
                    this.Products.Add(product);
                }
            }

            // Both flags are computed from the state after the products have been added.
            this.ShowTimeInformation = this.TotalBasketProducts == 0 && this.SelectedTime != default(DateTime);
            this.Loaded = this.SelectedCategory == null && !this.Products.Any() && this.SelectedTime != default(DateTime);

            await Task.Delay(90);
            this.CanChangeProductCategory = true;

            return Unit.Default;
        }

        private void CheckBasket()
        {
            // Counts basket entries, not unit quantities.
            this.TotalBasketProducts = this._basketService.Products.Items.Count();

            var currency = Locator.Current.GetService<ICurrencyService>();

            // Each entry's ProductPrice is counted once, with no multiplication by quantity.
            var productPrice = this._basketService.Products.Items.Select(x => x.ProductPrice).Sum();
            // An extra marked IsMultiple costs Price × Quantity, and any other costs Price once; a
            // 0.50 extra with quantity 3 adds 1.50 if multiple and 0.50 otherwise.
            var extraPrice = this._basketService.Products.Items.Select(p => p.Extras.Select(e => e.IsMultiple ? e.Price * e.Quantity : e.Price).Sum()).Sum();

            this.BasketPrice = currency.Format(productPrice + extraPrice);
            this.ShowTimeInformation = this.TotalBasketProducts == 0 && this.SelectedTime != default(DateTime);
        }

        private void ConfigureTimes()
        {
            // Keeps only order slots later than the local DateTime.Now.
            this.Times = new System.Collections.ObjectModel.ObservableCollection<DateTime>(this._siteService.OrderSlots.Where(t => t > DateTime.Now).ToList());
            // The picker shows only when no preferred time is set, VatType is positive and at
            // least one future slot remains.
            this.ShowTimeSelector = string.IsNullOrEmpty(this._basketService.PreferredTime) && this._basketService.VatType > 0 && this.Times.Any();

            // With no future slots, opening times are shown in place of the time picker.
            if (!this.Times.Any())
            {
                this.OpeningTimes.ShowOpeningTimes();
            }
        }

        /// <summary>
        /// Maps DayOfWeek to 1–7 with Sunday first, e.g. Sunday → 1 and Wednesday → 4. The default
        /// branch returns 0, which matches no category day.
        /// </summary>
        private int GetDay(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Monday: return 2;
                case DayOfWeek.Tuesday: return 3;
                case DayOfWeek.Wednesday: return 4;
                case DayOfWeek.Thursday: return 5;
                case DayOfWeek.Friday: return 6;
                case DayOfWeek.Saturday: return 7;
                case DayOfWeek.Sunday: return 1;
                default: return 0;
            }
        }
        #endregion
    }
}
