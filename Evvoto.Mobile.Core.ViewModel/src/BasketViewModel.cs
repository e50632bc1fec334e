/*
 * Backs the basket screen. Load rebuilds the flat item list and the week and day groupings from
 * the basket service, works out the shown total with any minimum-charge surcharge, labels the
 * delivery option and, for delivery, loads the user's addresses. When Load ends it dispatches
 * either the Back command for an empty basket or the private GetPoints command, which fills in
 * points and savings and recomputes the total after discounts. A confirmed item removal re-runs
 * Load. DeliveryCheckout hands the special instructions, and for delivery the selected address, to
 * the basket service, then pushes the checkout page that matches the site's delivery option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.ViewModel.Extensions;
using Evvoto.Mobile.Core.ViewModel.User;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System.Collections.ObjectModel;
using I18NPortable;
using Xamarin.Forms;
using Evvoto.Chupacabra;

namespace Evvoto.Mobile.Core.ViewModel {
    public class BasketViewModel : BaseUserViewModel {
        private readonly ISiteService _siteService;
        private readonly ICurrencyService _currencyService;
        private readonly IBasketService _basketService;
        private readonly IUserAddressService _userAddressService;
        private readonly bool _isListView;
        /// <summary>
        /// Flat list of basket lines, one per basket product, rebuilt on every Load.
        /// </summary>
        [Reactive] public ObservableCollection<BasketItemViewModel> Items { get; set; }
        /// <summary>
        /// One entry per week label, each holding that week's day groups in Ranges.
        /// </summary>
        [Reactive] public ObservableCollection<BasketRangeGroupedItemViewModel> RangeGroupedItems { get; set; }
        /// <summary>
        /// Scratch buffer used while grouping in Load; it is cleared after each week, so it is
        /// empty once Load completes.
        /// </summary>
        [Reactive] public ObservableCollection<BasketGroupedItemViewModel> DateGroupedItems { get; set; }
        [Reactive] public ObservableCollection<UserAddressViewModel> Addresses { get; set; } 
        [Reactive] public bool RequiresAddress { get; set; }
        [Reactive] public bool IsChangingAddress { get; set; }

        [Reactive] public string Points { get; set; }
        [Reactive] public string YouSaved { get; set; }
        [Reactive] public string Delivery { get; set; }
        [Reactive] public string Amount { get; set; }
        [Reactive] public string SpecialInstructions { get; set; }
        [Reactive] public string MinimumAmountNotReachedMessage { get; set; }
        [Reactive] public bool MinimumAmountNotReached { get; set; }
        [Reactive] public UserAddressViewModel SelectedAddress { get; set; }
        /// <summary>
        /// True while GetPoints is running, fed from its IsExecuting stream.
        /// </summary>
        [ObservableAsProperty] public bool GettingPoints { get; }
        
        public ReactiveCommand<Unit, Unit> Load { get; }
        public ReactiveCommand<BasketItemViewModel, bool> RemoveItem { get; }
        public ReactiveCommand<Unit, Unit> DeliveryCheckout { get; }
        public ReactiveCommand<Unit, Unit> ChangeAddress { get; set; }
        public ReactiveCommand<Unit, Unit> AddAddress { get; set; }
        public ReactiveCommand<UserAddressViewModel, Unit> SelectAddress { get; set; }
        public ReactiveCommand<Unit, Unit> GoToExtraDeliveryDayOption { get; set; }
        private ReactiveCommand<Unit, Unit> GetPoints { get; }
        
        /// <summary>
        /// Any service not passed in is resolved from the Splat locator, so callers may inject
        /// their own instances while the default path uses registered ones.
        /// </summary>
        public BasketViewModel(ISiteService siteService = null, ICurrencyService currencyService = null, IBasketService basketService = null, IUserAddressService userAddressService = null) {
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();
            _userAddressService = userAddressService ?? Locator.Current.GetService<IUserAddressService>();
            Load = ReactiveCommand.CreateFromTask(LoadExecute);
            // Picking an address also closes the address chooser that ChangeAddress opened.
            SelectAddress = ReactiveCommand.CreateFromTask<UserAddressViewModel, Unit>(async x => {
                SelectedAddress = x;
                IsChangingAddress = false;
                return Unit.Default;
            });
            ChangeAddress = ReactiveCommand.CreateFromTask(ChangeAddressExecute);
            AddAddress = ReactiveCommand.CreateFromTask(AddAddressExecute);
            GoToExtraDeliveryDayOption = ReactiveCommand.CreateFromTask(GoToExtraDeliveryDayOptionExecute);
            
            // Both show the placeholder until GetPoints replaces them; canDelivery below compares
            // Points against this same string to tell that points are still pending.
            Points = Strings["Basket.Calculating"];
            YouSaved = Strings["Basket.Calculating"];

            RemoveItem = ReactiveCommand.CreateFromTask<BasketItemViewModel, bool>(RemoveItemExecute);
            // Only a confirmed removal (true) reloads the basket; a cancelled dialog leaves
            // everything as it was.
            RemoveItem.Where(x => x).Select(x => Unit.Default).InvokeCommand(Load);
            GetPoints = ReactiveCommand.CreateFromTask(GetPointsExecute);
            GetPoints.IsExecuting.ToPropertyEx(this, x => x.GettingPoints);
            // Checkout is enabled whenever no address is required; otherwise only once points have
            // arrived and the option is not Delivery, so Delivery with no saved address stays
            // disabled.
            var canDelivery = this.WhenAny(x => x.Points, x => x.RequiresAddress, (points, address) =>
                                                            (!points.Value.Equals(Strings["Basket.Calculating"]) && _siteService.DeliveryOption != (int)BasketDelivery.Delivery) ||
                                                            (!address.Value));
            DeliveryCheckout = ReactiveCommand.CreateFromTask(DeliveryCheckoutExecute, canDelivery);

            this.CommandExceptionHandler(Load, GetPoints, DeliveryCheckout);
            this.CommandExceptionHandler(RemoveItem);
        }

        private async Task GoToExtraDeliveryDayOptionExecute() {
            await Navigator.Push<ExtraDeliveryDateViewModel>();
        }

        private async Task AddAddressExecute() {
            await Navigator.FromAddressToAddAddress();
        }

        private async Task LoadExecute() {
            Items = new ObservableCollection<BasketItemViewModel>();
            RangeGroupedItems = new ObservableCollection<BasketRangeGroupedItemViewModel>();
            DateGroupedItems = new ObservableCollection<BasketGroupedItemViewModel>();
            
            // Extras are listed with multi-quantity ones whose quantity is above zero first, then
            // every single extra.
            foreach (var basketProduct in _basketService.Products.Items) {
                var extras = new List<BasketProductExtra>();
                var extrasMultiple = basketProduct.Extras.Where(x => x.IsMultiple && x.Quantity > 0).ToList();
                var extrasNotMultiple = basketProduct.Extras.Where(x => x.IsMultiple == false);
                
                if (extrasMultiple.Any()) extras.AddRange(extrasMultiple);
                if (extrasNotMultiple.Any()) extras.AddRange(extrasNotMultiple);

                // Price adds single extras at their price and multi extras at price times
                // quantity, e.g. a 5.00 product with a 1.00 single extra and two 0.50 multi extras
                // gives 7.00; names join as "+ Cheese, Bacon".
                Items.Add(new BasketItemViewModel {
                    Quantity = 1,
                    Id = basketProduct.Id,
                    Name = basketProduct.ProductName.Trim(),
                    Price = _currencyService.Format(basketProduct.ProductPrice + basketProduct.Extras.Select(e => e.IsMultiple == false ? e.Price : e.Price * e.Quantity).Sum()),
                    Extras = extras.Any() ? $"+ {extras.Select(e => e.Name).Aggregate((current, next) => current.Trim() + ", " + next)}" : "",
                    OrderDate = basketProduct.OrderDate,
                    OrderRange = ToDateRange(basketProduct.OrderDate),
                });
            }

            // Items are grouped first by week label, then by exact OrderDate; each day label reads
            // like "Wed, 15 Jan" in the current culture.
            foreach (var rangeGroupedItem in Items.GroupBy(x => x.OrderRange).ToList()) {
                foreach (var dateGroupedItem in rangeGroupedItem.GroupBy(x => x.OrderDate).ToList()) {
                    DateGroupedItems.Add(new BasketGroupedItemViewModel {
                        OrderDate = $"{dateGroupedItem.Key.ToString("ddd")}, {dateGroupedItem.Key.Day} {dateGroupedItem.Key.ToString("MMM")}",
                        Dates = dateGroupedItem.ToList(),
                    });
                }
                
                // ToList copies the day groups, so the Clear that follows does not empty this
                // week's Ranges; without the Clear, earlier weeks' days would repeat in later
                // weeks.
                RangeGroupedItems.Add(new BasketRangeGroupedItemViewModel {
                    Ranges = DateGroupedItems.ToList()
                });
                
                DateGroupedItems.Clear();
            }
            

            if (_basketService.Products.Items.Any()) {
                var totalProduct = _basketService.Products.Items.Select(x => x.ProductPrice).Sum();
                var totalExtra = _basketService.Products.Items.Select(x => x.Extras.Select(e => e.IsMultiple == false ? e.Price : e.Price * e.Quantity).Sum()).Sum();
                var total = totalProduct + totalExtra;
                Amount = _currencyService.Format(total);
                
                // && binds tighter than ||, so the minimum is waived when both charges are zero
                // and is otherwise met once the total reaches it. E.g. a 10.00 minimum, a 2.00
                // automatic charge and an 8.00 total show the message and an Amount of 10.00.
                if (_basketService.DeliveryLocationAutomaticCharge == decimal.Zero && _basketService.DeliveryLocationMinimumCharge == decimal.Zero || total >= _basketService.DeliveryLocationMinimumCharge) {
                    MinimumAmountNotReached = false;
                }
                else {
                    MinimumAmountNotReachedMessage = "Basket.MinimumCostNotReached".Translate(_currencyService.Format(_basketService.DeliveryLocationMinimumCharge), _currencyService.Format(_basketService.DeliveryLocationAutomaticCharge));
                    MinimumAmountNotReached = true;
                    Amount = _currencyService.Format(total + _basketService.DeliveryLocationAutomaticCharge);
                }
            }

            // Option values outside these four leave Delivery at its previous value.
            switch (_siteService.DeliveryOption) {
                case (int) BasketDelivery.Collection:
                    Delivery = Strings["Basket.Collection"];
                    break;
                case (int) BasketDelivery.Delivery:
                    Delivery = Strings["Basket.Delivery"];
                    break;
                case (int) BasketDelivery.Room: 
                   Delivery = Strings["Basket.Room"];
                   break;
                case (int) BasketDelivery.Table: 
                    Delivery = Strings["Basket.Table"];
                    break;
            }

            if (_siteService.DeliveryOption == (int)BasketDelivery.Delivery) {
                // With no saved address RequiresAddress turns true, which keeps DeliveryCheckout
                // disabled; otherwise the default address, or else the first one, is preselected.
                var addresses = (await _userAddressService.GetUserAddresses()).Select(x => x.ToViewModel());
                RequiresAddress = addresses.Any() == false;
                if (addresses.Any()) {
                    Addresses = new ObservableCollection<UserAddressViewModel>(addresses);
                    SelectedAddress = Addresses.FirstOrDefault(x => x.IsDefault) ?? Addresses.FirstOrDefault();
                } else {
                    Addresses = new ObservableCollection<UserAddressViewModel>();
                    SelectedAddress = null;
                }    
            }
            
           // Dispatched through the main-thread scheduler: an empty basket navigates Back,
           // otherwise points and savings are fetched.
           Observable.Return(Unit.Default).ObserveOn(RxApp.MainThreadScheduler).InvokeCommand(!Items.Any() ? Back : GetPoints);
        }

        private async Task GetPointsExecute() {
            // Both requests start before either is awaited, so they run at the same time.
            var getPointsTask = _basketService.GetPoints();
            var getPromotion = _basketService.GetPromotionEnquiry();

            var (points, enquiry) = await TaskExtensions.GetWhenAll(getPointsTask, getPromotion);
            // E.g. 120 points shows as "120pts", which also ends the placeholder state that gates
            // DeliveryCheckout.
            Points = $"{points}pts";
            
            if (enquiry != null && enquiry.Any()) {
                var youSavedAmount = enquiry.Sum(x => x.discountValue);
                YouSaved = _currencyService.Format(youSavedAmount);
                
                // Totals are summed again from the basket rather than read back from Amount. E.g.
                // products 12.00, extras 3.00 and savings 20.00 give 0.00 after clamping, plus
                // 2.00 when the minimum was not reached.
                var totalProduct = _basketService.Products.Items.Select(x => x.ProductPrice).Sum();
                var totalExtra = _basketService.Products.Items.Select(x => x.Extras.Select(e => e.IsMultiple == false ? e.Price : e.Price * e.Quantity).Sum()).Sum();

                // The total is clamped at zero so large discounts never show a negative amount.
                // The minimum-charge surcharge that LoadExecute may have added is kept.
                var total = Math.Max((totalProduct + totalExtra) - youSavedAmount, decimal.Zero) + (MinimumAmountNotReached ? _basketService.DeliveryLocationAutomaticCharge : decimal.Zero);

                Amount = _currencyService.Format(total);
            }
            else {
                // Without promotions savings show as zero and the Amount set by Load stands.
                YouSaved = _currencyService.Format(0m);
            }
        }

        /// <summary>
        /// Returns the user's answer so the pipeline set up in the constructor reloads only after a
        /// confirmed removal.
        /// </summary>
        private async Task<bool> RemoveItemExecute(BasketItemViewModel item) {
            var config = new InteractionConfiguration {
                InteractionType = InteractionType.Confirmation,
                Title = "",
                Message = "Alert.RemoveItemMessage".Translate(),
                Cancel = "Alert.NO".Translate(),
                Ok = "Alert.YES".Translate(),
            };

            var result = await UserInteraction.Handle(config);

            if (result) {
                _basketService.Remove(item.Id);
            }

            return result;
        }

        private Task DeliveryCheckoutExecute() {
            // Special instructions are stored for every option before navigating.
            _basketService.SetSpecialInstructions(SpecialInstructions);
            switch (_siteService.DeliveryOption) {
                case (int)BasketDelivery.Delivery:
                    // Only Delivery passes an address, namely the one selected from Addresses.
                    _basketService.SetDeliveryAddress(SelectedAddress.ToApiModel());
                    return Navigator.Push<CheckoutDeliveryViewModel>();
                case (int)BasketDelivery.Room:
                    return Navigator.Push<CheckoutRoomViewModel>();
                case (int)BasketDelivery.Table:
                    return Navigator.Push<CheckoutTableViewModel>();
            }

            // Collection and any unrecognised option end on the collection checkout.
            return Navigator.Push<CheckoutCollectionViewModel>();
        }

        private async Task<Unit> ChangeAddressExecute() {
            // Opens the address chooser; SelectAddress closes it again.
            IsChangingAddress = true;
            
            return Unit.Default;
        }

        private string ToDateRange(DateTime orderDate)
        {
            // Undated items get an empty label and so share one week group.
            if (orderDate == default(DateTime))
                return string.Empty;
            
            // Days since Monday: Sunday (0) gives 6, Monday (1) gives 0 and Wednesday (3) gives 2,
            // so start is that week's Monday and end its Sunday.
            var diff = ((int)orderDate.DayOfWeek + 6) % 7; 
            var start = orderDate.AddDays(-diff);
            var end = start.AddDays(6);
            
            // The year comes from the Monday, so a week that spans the year end shows the starting
            // year; e.g. a Wednesday the 15th yields "Week 13 Jan - 19 Jan" followed by the year.
            var endYear = start.Year.ToString();
            var month = start.ToString("MMM");
            var endMonth = end.ToString("MMM");

            return $"Week {start.Day} {month} - {end.Day} {endMonth} {endYear}";
        }
    }
        
}
