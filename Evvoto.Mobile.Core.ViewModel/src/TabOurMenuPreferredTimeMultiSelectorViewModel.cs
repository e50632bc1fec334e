/*
 * Drives a menu tab for ordering at a preferred time: it loads the current site and location
 * names, the site's menu categories and products, future order slots and basket totals, and
 * exposes them with commands to the view. LoadMenu runs CheckSite, which resets the view unless a
 * category is already shown. When CheckSite finishes, LoadMenu's result reloads the site, may open
 * the order stepper, and replays a stored preferred time through SelectPreferredTime. Picking a
 * time stores it in the basket service, fetches that time's menu and rebuilds the categories, and
 * selecting a category rebuilds its products. Basket changes recompute the count and price, and a
 * paid order clears the menu.
 */
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using DynamicData;
using Newtonsoft.Json;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Splat;
using I18NPortable;
using Xamarin.Essentials;
using Evvoto.Chupacabra;
using ReactiveUI.Fody.Helpers;
using System.ComponentModel;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class TabOurMenuPreferredTimeMultiSelectorViewModel : BaseTabViewModel, IActivatableViewModel
    {
        readonly ILocationService _locationService;
        readonly ISiteService _siteService;
        readonly IBasketService _basketService;
        readonly IAppConfig _appConfig;

        /// <summary>
        /// Site id whose categories were last built. CheckSite refetches the menu only when
        /// UserService.SiteId is positive and differs from this value.
        /// </summary>
        private int _currentSiteId { get; set; }

        private readonly string _itemRemovedFromFavouritesMessage = "Alert.ItemRemovedFromFavourites";
        private readonly string _itemAddedFromFavouritesMessage = "Alert.ItemAddedFromFavourites";
        private readonly string _itemCannotBeAddedToFavouritesMessage = "Alert.ItemCannotBeAddedToFavourites";
        [ReactiveAttribute] public ObservableCollection<MenuCategoryViewModel> Categories { get; set; }
        [ReactiveAttribute] public ObservableCollection<MenuProductViewModel> Products { get; set; }
        /// <summary>
        /// Future order slots from the site service, rebuilt by ConfigureTimes. When the list is
        /// empty, opening times are shown instead of the selector.
        /// </summary>
        [ReactiveAttribute] public ObservableCollection<DateTime> Times { get; set; }

        [ReactiveAttribute] public MenuCategoryViewModel SelectedCategory { get; set; }
        [ReactiveAttribute] public MenuProductViewModel SelectedProduct { get; set; }

        [ReactiveAttribute] public bool ShowCategories { get; set; }
        [ReactiveAttribute] public int TotalBasketProducts { get; set; }
        [ReactiveAttribute] public string BasketPrice { get; set; }
        /// <summary>
        /// Stays default(DateTime) until a time is picked. The default is earlier than now, so
        /// ChangeVisibility, SelectorOn and Go treat it like an expired time.
        /// </summary>
        [ReactiveAttribute] public DateTime SelectedTime { get; set; }
        [ReactiveAttribute] public bool ShowTimeSelector { get; set; }
        [ReactiveAttribute] public bool ShowTimeInformation { get; set; }
        [ReactiveAttribute] public bool ShowMenuCategoryInformation { get; set; }
        /// <summary>
        /// The IsExecuting streams of LoadMenu, SelectPreferredTime and ConfigureCategoryProducts
        /// all write this flag, so it holds whichever value was reported last.
        /// </summary>
        [ReactiveAttribute] public bool Loading { get; set; }
        [ReactiveAttribute] public bool Loaded { get; set; }

        [ReactiveAttribute] public bool ComingSoonEnable { get; set; }
        [ReactiveAttribute] public bool CanChangeProductCategory { get; set; }
        [ObservableAsProperty]
        public string SiteName { get; }
        [ObservableAsProperty]
        public string LocationName { get; }
        [ObservableAsProperty]
        public string LocationAndSiteName { get; }

        [ReactiveAttribute] public string StoreInformation { get; set; }

        [ReactiveAttribute] public OpeningTimesViewModel OpeningTimes { get; set; }
        [ReactiveAttribute] public MenuCategoryTimesViewModel MenuCategoryTimes { get; set; }
        public ReactiveCommand<Unit, Unit> LoadMenu { get; }
        public ReactiveCommand<Unit, ApiSite> LoadSite { get; }
        public ReactiveCommand<int, ApiLocation> LoadLocation { get; }
        public ReactiveCommand<Unit, Unit> ViewMyOrders { get; }
        public ReactiveCommand<Unit, Unit> Selector { get; }
        public ReactiveCommand<Unit, Unit> Selected { get; }
        public ReactiveCommand<int, Unit> ModifyFavourite { get; }
        public ReactiveCommand<Unit, Unit> ViewBasket { get; }
        public ReactiveCommand<Unit, Unit> ChangeSelectorVisibility { get; }
        public ReactiveCommand<Unit, Unit> ShowSelector { get; }
        public ReactiveCommand<DateTime,Unit> SelectPreferredTime { get; } 
        public ReactiveCommand<MenuCategoryViewModel, Unit> ConfigureCategoryProducts { get; }

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        /// <summary>
        /// Each service argument left null is resolved from Splat's Locator.Current.
        /// </summary>
        public TabOurMenuPreferredTimeMultiSelectorViewModel(ILocationService locationService = null, ISiteService siteService = null,
            IBasketService basketService = null, IAppConfig appConfig = null)
        {
            _locationService = locationService ?? Locator.Current.GetService<ILocationService>();
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();
            _appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();

            OpeningTimes = new OpeningTimesViewModel(_siteService);
            MenuCategoryTimes = new MenuCategoryTimesViewModel();
            Categories = new ObservableCollection<MenuCategoryViewModel>();
            Products = new ObservableCollection<MenuProductViewModel>();
            Times = new ObservableCollection<DateTime>();

            LoadSite = ReactiveCommand.CreateFromTask(() => _siteService.GetCurrent());
            // Null sites are filtered out, so a null result leaves the previous SiteName in place.
            LoadSite.Where(x => x != null).Select(x => x.description).ToPropertyEx(this, x => x.SiteName);
            LoadLocation = ReactiveCommand.CreateFromTask<int, ApiLocation>(GetLocation);
            LoadLocation.Where(x => x != null).Select(x => x.shortDescription).ToPropertyEx(this, x => x.LocationName);
            // Each non-null site triggers a location lookup, but the id comes from
            // UserService.LocationId and not from the site.
            LoadSite.Where(x => x != null).Select(GetSiteLocationId).InvokeCommand(LoadLocation);
            // Recomputed whenever either name changes. Before the location arrives, the
            // interpolated result starts with " - ".
            this.WhenAnyValue(x => x.LocationName, x => x.SiteName, (location, site) => $"{location} - {site}")
                .ToPropertyEx(this, x => x.LocationAndSiteName);

            // The menu tab loads its menu each time it shows: without a site and VAT type the order
            // stepper opens (while the tab is still on screen); with a preferred time that is not the
            // one shown, that time's menu loads.
            LoadMenu = ReactiveCommand.CreateFromTask(CheckSite);
            LoadMenu.IsExecuting.Subscribe(MenuLoading);
            Selector = ReactiveCommand.CreateFromTask(() => Navigator.Push<OrderStepperViewModel>(false));
            SelectPreferredTime = ReactiveCommand.CreateFromTask<DateTime, Unit>(ValidateTimeSelection);
            SelectPreferredTime.IsExecuting.Subscribe(MenuLoading);
            // Every completed LoadMenu run also refreshes the site name and, through it, the
            // location name.
            LoadMenu.InvokeCommand(LoadSite);
            // This subscription is disposed on deactivation. CanDisplay is checked after CheckSite
            // has finished.
            this.WhenActivated(d => LoadMenu.Where(CanDisplay).InvokeCommand(Selector).DisposeWith(d));
            // CheckSite resets SelectedTime to default unless a category is shown, so after a
            // reset a stored time differs and is replayed. With a category still shown, an
            // unchanged time is skipped.
            LoadMenu.Where(ShowPreferred).Select(PreferredTimeSelected).Where(time => time != SelectedTime).InvokeCommand(SelectPreferredTime);

            ConfigureCategoryProducts = ReactiveCommand.CreateFromTask<MenuCategoryViewModel, Unit>(ConfigureProducts);
            ConfigureCategoryProducts.IsExecuting.Subscribe(MenuLoadingCategory);
            // Only a non-null category rebuilds products, so clearing SelectedCategory loads
            // nothing.
            this.WhenAnyValue(x => x.SelectedCategory).Where(x => x != null).InvokeCommand(ConfigureCategoryProducts);

            // A product tapped is handed to the site service and opens its detail page.
            Selected = ReactiveCommand.CreateFromTask(() => Navigator.Push<ProductDetailViewModel>(false));
            // OnSelectProduct resets SelectedProduct to null inside Do, so the same product can be
            // tapped again. The null filter drops that reset.
            this.WhenAnyValue(x => x.SelectedProduct)
                .Where(x => x != null)
                .Select(x => (x, false))
                .Do(OnSelectProduct)
                .Select(_ => Unit.Default)
                .InvokeCommand(Selected);

            ModifyFavourite = ReactiveCommand.CreateFromTask<int, Unit>(AddFavourite);
            ViewBasket = ReactiveCommand.CreateFromTask(Go);
            ViewMyOrders = ReactiveCommand.CreateFromTask(() => Navigator.FromOurMenuToMyOrders());
            ChangeSelectorVisibility = ReactiveCommand.Create(ChangeVisibility);
            ShowSelector = ReactiveCommand.Create(SelectorOn);
            // A time picked closes the time selector.
            SelectPreferredTime.Where(_ => ShowTimeSelector).Select(_ => Unit.Default).InvokeCommand(ChangeSelectorVisibility);

            // Every basket change set triggers a full recount. The subscription is tied to the
            // base class's Disposables.
            _basketService.Products.Connect().Subscribe(CheckBasketChangeSet).DisposeWith(Disposables);
            // A paid order empties the menu, so that the next visit starts a new order.
            _basketService.WhenAnyValue(x => x.PaidOrder).Where(x => x != null).Subscribe(ViewOrders).DisposeWith(Disposables);

            CommandExceptionHandler(LoadMenu, Selector, ViewBasket, ViewMyOrders, ChangeSelectorVisibility, ShowSelector, Selected);
            CommandExceptionHandler(LoadSite);
            CommandExceptionHandler(LoadLocation);
            CommandExceptionHandler(SelectPreferredTime);
            CommandExceptionHandler(ConfigureCategoryProducts);
            CommandExceptionHandler(ModifyFavourite);
        }

        async Task ConfigureCategories()
        {
            // ValidateTimeSelection sets SelectedTime before calling here. CheckSite calls here
            // right after resetting it to default, so that call returns at once.
            if (SelectedTime == default(DateTime))
                return;

           

            // Recorded before the category check, so an empty menu still marks this site as
            // configured for CheckSite.
            _currentSiteId = UserService.SiteId;

            // A new collection instance replaces the old one, so bindings see one property change
            // rather than a series of removals.
            Categories = new ObservableCollection<MenuCategoryViewModel>();

            SelectedCategory = null;

            ShowCategories = _siteService.Categories.Count > 0;
            var apiCategories = _siteService.Categories.Items;
            var categories = apiCategories.Select(api =>
            {
                    return new MenuCategoryViewModel
                    {
                        Id = api.menuCategoryId,
                        Description = api.description,
                    };
            }).ToList();
            
            if (!categories.Any())
            {
                ShowTimeInformation = TotalBasketProducts == 0 && SelectedTime != default(DateTime);
                // SelectedCategory was just cleared, so Loaded becomes true exactly when no
                // products are shown and a time is set.
                Loaded = SelectedCategory == null && !Products.Any() && SelectedTime != default(DateTime);
                OpeningTimes.ShowNoProducts();
                return;
            }
            
            foreach (var category in categories)
            {
                
                Categories.Add(category);

                // Categories are added one at a time, 90 ms apart, so ten categories take about
                // 0.9 s to appear.
                await Task.Delay(90);
            }

            if (_appConfig.DisplayUserFavourites)
            {
                // The Favourites entry goes first, with Id 0, and later code recognises it only by
                // its Description text.
                Categories.Insert(0, new MenuCategoryViewModel { Id = 0, Description = "Favourites" });
                
            }
            // Selecting the first entry (Favourites when enabled) fires ConfigureCategoryProducts
            // through the SelectedCategory subscription.
            SelectedCategory = Categories.FirstOrDefault();

           
        }


        async Task<Unit> ConfigureProducts(MenuCategoryViewModel selectedCategory)
        {


            // Held false while products are rebuilt. The later exits set it back to true.
            CanChangeProductCategory = false;
            Products = new ObservableCollection<MenuProductViewModel>();

            
            ApiMenuCategory category = new ApiMenuCategory();

            if (selectedCategory != null)
            {
                // Matching is by description text, so any category described exactly "Favourites"
                // takes this branch and becomes an available category with no menu products.
                if (selectedCategory.Description.Equals("Favourites"))
                {
                    category.available = true;
                    category.description = "Favourites";
                    category.menuProducts = new List<ApiMenuProduct>();


                }
                else
                {
                    // Null when the id is not among the site's categories. The checks below then
                    // return without products.
                    category = _siteService.Categories.Items.FirstOrDefault(x => x.menuCategoryId.Equals(selectedCategory.Id));
                }
            }
            else
            {
               
                

                // Without a selection, the site's first category is used. With no categories at
                // all, the method returns.
                var filteredCategories = _siteService.Categories.Items;

                if (filteredCategories.FirstOrDefault() == null)
                    return Unit.Default;

               
                category = filteredCategories.FirstOrDefault();
            }
            
            // An unavailable category shows its availability times instead of products and leaves
            // Products empty.
            if (category != null && !category.available)
            {
                MenuCategoryTimes.SelectedCategory = category;
                CanChangeProductCategory = true;
                ShowMenuCategoryInformation = true;
                
                return Unit.Default;
            }

            ShowMenuCategoryInformation = false;

            // Favourites skips this check because its category has no menuProducts. A null
            // category passes the comparison and returns here.
            if (category?.description != "Favourites")
            { 
                if (category?.menuProducts == null || !category.menuProducts.Any())
                {
                    CanChangeProductCategory = true;
                    return Unit.Default;
                }
            }

            var productsList = new List<MenuProductViewModel>();

            if (category.description.Equals("Favourites"))
            {
                // Favourites come from the basket service rather than from the site menu.
                productsList = _basketService.Favourites.Items.Select(api=>
                {
                   
                    return new MenuProductViewModel
                    {
                        
                    };
                }).ToList();
            }
            else
            {
                // CategoryId falls back to the resolved category when none was selected. A calorie
                // value of 250 shows as "250 kcal", a missing Product gives an empty image URL,
                // and the price is formatted by the currency service.
                productsList = category.menuProducts.Select(api =>
                {
                    return new MenuProductViewModel
                    {
                        CategoryId = selectedCategory == null ? category.menuCategoryId : selectedCategory.Id,
                        Description = api.description,
                        Id = api.productId,
                        IsFavourite = _basketService.IsInFavourites(api.productId),
                        Calories = $"{api.calories} kcal",
                        ImageUrl = api.Product == null ? "" : api.Product.imageUrl,
                        Price = Locator.Current.GetService<ICurrencyService>().Format(api.price)
                    };
                 }).ToList();
            }

            if (!productsList.Any())
            {
                CanChangeProductCategory = true;
                return Unit.Default;
            }

            foreach (var product in productsList)
            {
                

                // The 90 ms wait comes before each add, so even the first product appears after a
                // delay.
                await Task.Delay(90);

                Products.Add(product);
            }

            ShowTimeInformation = TotalBasketProducts == 0 && SelectedTime != default(DateTime);
            // In the usual flow SelectedCategory is set, so Loaded ends false here.
            Loaded = SelectedCategory == null && !Products.Any() && SelectedTime != default(DateTime);

            await Task.Delay(90);

            CanChangeProductCategory = true;

            return Unit.Default;
        }

      
        void CheckBasket()
        {
            TotalBasketProducts = _basketService.Products.Items.Count();

            var currency = Locator.Current.GetService<ICurrencyService>();

            // The total is the base prices plus extras. A multiple extra counts Price × Quantity
            // and a single one counts Price once, e.g. price 5 with a single extra of 1 and a
            // multiple extra of 0.5 × 3 gives 6.5.
            var totalBasketProductPrice = _basketService.Products.Items.Select(x => x.ProductPrice).Sum();
            var totalBasketProductExtras = _basketService.Products.Items.Select(p => p.Extras.Select(
                e => !e.IsMultiple
                ? e.Price
                : e.Price * e.Quantity).Sum()
            ).Sum();

            BasketPrice = currency.Format(totalBasketProductPrice + totalBasketProductExtras);

            // The time hint shows only while the basket is empty and a time is chosen.
            ShowTimeInformation = TotalBasketProducts == 0 && SelectedTime != default(DateTime);
        }

        void ConfigureTimes()
        {
            // Slots are compared with local DateTime.Now, so slots already past are dropped on
            // each call.
            Times = new ObservableCollection<DateTime>(_siteService.OrderSlots.Where(t => t > DateTime.Now).ToList());

            // The selector opens by itself only when no preferred time is stored, a VAT type is
            // set and a slot remains.
            ShowTimeSelector = string.IsNullOrEmpty(_basketService.PreferredTime) && _basketService.VatType > 0 && Times.Any();

            if(!Times.Any())
                OpeningTimes.ShowOpeningTimes();
        }

        void ReloadCategories(Unit x)
        {
            SelectedCategory = null;
        }
        void ChangeVisibility()
        {
            // An unset or expired time refreshes the slots first. That refresh may already set
            // ShowTimeSelector, and the toggle below then applies to the refreshed value.
            if (SelectedTime < DateTime.Now)
                ConfigureTimes();

            // With a stored preferred time, the toggle can close the selector but not open it.
            if (!string.IsNullOrEmpty(_basketService.PreferredTime) && !ShowTimeSelector)
                return;

            ShowTimeSelector = !ShowTimeSelector;
        }

        void SelectorOn()
        {
            // Same refresh as ChangeVisibility, then the selector is forced open whatever the
            // stored preference.
            if (SelectedTime < DateTime.Now)
                ConfigureTimes();

            ShowTimeSelector = true;
        }

        async Task<Unit> ValidateTimeSelection(DateTime time)
        {
            
            OpeningTimes.Hide();

            // Must come before ConfigureCategories, which returns at once on a default time. The
            // menu for this time is fetched before categories are read from the site service.
            SelectedTime = time;

            _basketService.SetPreferredTime(time);

            await _siteService.GetMenu(time);

            await ConfigureCategories();

    

            return Unit.Default;
        }

        void MenuLoading(bool x) => Loading = x;
        async Task CheckSite()
        {
            // CanDisplay also returns false while this flag is set, so the stepper stays closed.
            if(ComingSoonEnable)
                return;

            ComingSoonEnable = false;

            // A menu already on screen is kept between visits. ViewOrders clears SelectedCategory
            // so that the next visit rebuilds.
            if (SelectedCategory != null)
                return;

            OpeningTimes.Hide();

            SelectedTime = default;

            ShowTimeSelector = false;
            ShowTimeInformation = false;
            Categories = new ObservableCollection<MenuCategoryViewModel>();
            SelectedCategory = null;
            ShowCategories = false;
            Products = new ObservableCollection<MenuProductViewModel>();

            // The menu, basket and favourites are fetched only for a positive site id that differs
            // from the one last configured.
            if (UserService.SiteId > 0 && _currentSiteId != UserService.SiteId)
            {
                await _siteService.GetMenu(default(DateTime));

                await _basketService.Load();

                if (_appConfig.DisplayUserFavourites)
                    await _basketService.GetFavourites();

                await ConfigureCategories();

                ConfigureTimes();

                // Loaded here marks a site with no future slots.
                Loaded = !Times.Any();

                return;
            }

            // For the same site, slots are refreshed only when no preferred time is stored. A
            // stored time is replayed by the LoadMenu subscription instead.
            if (string.IsNullOrEmpty(_basketService.PreferredTime))
                ConfigureTimes();

        }


        async Task Go()
        {

            // The basket opens when preferred-time collection is off or the chosen time is still
            // ahead. An unset time is default(DateTime), which is in the past, so with collection
            // on it leads to the alert.
            if (!_appConfig.PreferredTimeCollectionEnabled || (!(SelectedTime < DateTime.Now)))
                await Navigator.FromOurMenuToBasket();
            else
            {

                var interactionConfig = new InteractionConfiguration
                {
                    Cancel = "Alert.YES".Translate(),
                    InteractionType = InteractionType.Instant,

                    Message = $"Your selected time is not available.\n\nPlease select a new order time."
                };

                // Once the alert is dismissed, the slots are refreshed and the selector is shown
                // so that a new time can be chosen.
                await UserInteraction.Handle(interactionConfig);
                ConfigureTimes();
                ShowTimeSelector = true;
            }
        }

        void MenuLoadingCategory(bool x) => Loading = x;
        /// <summary>
        /// A SiteId of 0 does not open the stepper by itself. Only a negative id or a VAT type of 0
        /// or less does, and never while coming soon is enabled.
        /// </summary>
        bool CanDisplay(Unit x) => (UserService.SiteId < 0 || _basketService.VatType <= 0) && !ComingSoonEnable;
        bool ShowPreferred(Unit x) => !string.IsNullOrEmpty(_basketService.PreferredTime) && _basketService.VatType > 0;

        /// <summary>
        /// Parsed with DateTime.Parse under the current culture, so the stored string must be in a
        /// form it accepts.
        /// </summary>
        DateTime PreferredTimeSelected(Unit x) => DateTime.Parse(_basketService.PreferredTime);

        Task<ApiLocation> GetLocation(int id) => _locationService.Get(id);

        /// <summary>
        /// The site argument is ignored, and the id comes from UserService.
        /// </summary>
        int GetSiteLocationId(ApiSite x) =>  UserService.LocationId;

        /// <summary>
        /// Toggles the favourite state, then rebuilds the current category's products so their
        /// IsFavourite flags match. A new favourite is added with an empty list of ints.
        /// </summary>
        async Task<Unit> AddFavourite(int id)
        {
            if(_basketService.IsInFavourites(id))
            {
                await _basketService.RemoveFavourite(id);
                
                await ConfigureProducts(SelectedCategory);
                return Unit.Default;
            }

            await _basketService.AddFavourite(id, new List<int>());
            
            await ConfigureProducts(SelectedCategory);

            return Unit.Default;
        }

        void OnSelectProduct((MenuProductViewModel Value, bool) product)
        {
            // The site service receives the category, id and description, with DateTime.MinValue
            // as the time.
            _siteService.SetSelectedProduct(product.Value.CategoryId, product.Value.Id, product.Value.Description, DateTime.MinValue);

            SelectedProduct = null;
        }

        void ViewOrders(ApiPaidOrder x)
        {
            // Clearing SelectedCategory lets the next CheckSite get past its early return and
            // rebuild the menu.
            Products = new ObservableCollection<MenuProductViewModel>();
            Categories = new ObservableCollection<MenuCategoryViewModel>();
            SelectedCategory = null;
        }

        void SetOpeningTimes((bool IsOpen, int voucherWindowSeconds) time)
        {
            if (Times != null && Times.Any())
            {
                OpeningTimes.ShowNoProducts();
                return;
            }

            OpeningTimes.ShowOpeningTimes();


        }

        /// <summary>
        /// Every change set recomputes the count and price from the whole basket, whatever the
        /// change contains.
        /// </summary>
        void CheckBasketChangeSet(IChangeSet<BasketProduct, string> x) => CheckBasket();

    }
}
