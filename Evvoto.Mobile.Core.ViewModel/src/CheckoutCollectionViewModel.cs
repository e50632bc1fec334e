/*
 * Drives the collection checkout screen by keeping a filtered list of order time slots, the chosen
 * slot, the user's saved address and a cost centre selection, and feeding the chosen slot into
 * basket verification. Slots start from the site service and pass through a predicate built from
 * FirstSlot before being bound for the view. Choosing a slot either checks its availability with
 * the basket service or, once a preferred time exists, checks that every basket product is still
 * on that slot's menu. A slot found unavailable is removed from the source list and an exception
 * is thrown for the shared command handler. Cost codes from the user cost code service are
 * mirrored into view models, and the chosen one is written back to that service.
 */
namespace Evvoto.Mobile.Core.ViewModel
{
    using Evvoto.Mobile.Core.Interfaces;
    using Evvoto.Mobile.Core.Interactions;
    using Evvoto.Mobile.Core.Models;
    using Evvoto.Mobile.Core.Models.Api;
    using DynamicData;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using Splat;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Reactive;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Threading.Tasks;

    /// <summary>
    /// Checkout view model for collection orders; the base class calls Verify and Confirm, and
    /// supplies the basket, user, navigation and cost code services used here.
    /// </summary>
    public class CheckoutCollectionViewModel : BaseCheckoutViewModel
    {
        private readonly ISiteService _siteService;
        /// <summary>
        /// Mutable source behind TimeSlots; removing a slot here also drops it from the bound
        /// collection.
        /// </summary>
        private readonly SourceList<DateTime> _timeSlotsData;
        private readonly bool AllowTimeSelect;
        private readonly bool AskStoreForCost;
        private readonly bool AskUserForCost;
        private ReadOnlyObservableCollection<DateTime> _timeSlots;
        private ReadOnlyObservableCollection<CostCentreCodeViewModel> _costCodes;

        public ReadOnlyObservableCollection<DateTime> TimeSlots => _timeSlots;

        public ReadOnlyObservableCollection<CostCentreCodeViewModel> CostCodes => _costCodes;

        [Reactive] public DateTime FirstSlot { get; set; }

        /// <summary>
        /// DateTime.MinValue equals default(DateTime), which the pipelines below treat as "no slot
        /// chosen yet".
        /// </summary>
        [Reactive] public DateTime SelectedSlot { get; set; } = DateTime.MinValue;

        [ObservableAsProperty] public bool Finding { get; }

        [ObservableAsProperty] public bool Checking { get; }

        [ObservableAsProperty] public bool CanUseCostCode { get; }

        [Reactive] public bool ChangingCard { get; set; }

        [Reactive] public string OrderDate { get; set; }

        [Reactive] public string AddressLine1 { get; set; }

        [Reactive] public string AddressLine2 { get; set; }

        [Reactive] public string Postcode { get; set; }

        [Reactive] public CostCentreCodeViewModel CostCode { get; set; }

        [Reactive] public bool SelectingCostCode { get; set; }

        public ReactiveCommand<Unit, Unit> ChangeCard { get; }

        public ReactiveCommand<DateTime, Unit> Select { get; }

        public ReactiveCommand<DateTime, Unit> CheckSlot { get; }

        public ReactiveCommand<Unit, Unit> CloseSelector { get; }

        public ReactiveCommand<Unit, Unit> SelectCostCode { get; }

        public ReactiveCommand<Unit, Unit> CancelCostCode { get; }

        public ReactiveCommand<Unit, Unit> GetCostCodes { get; }

        public ReactiveCommand<Unit, Unit> GoToPaidOrder { get; }

        public CheckoutCollectionViewModel(
            ISiteService siteService = null)
        {
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();
            _timeSlotsData = new SourceList<DateTime>();
            // Seeds the slot list once from the site's current order slots; later changes come
            // only from CheckSlot removals.
            _timeSlotsData.AddRange(_siteService.OrderSlots);
            if (AppConfig.PreferredTimeCollectionEnabled)
            {
                // With preferred-time collection on, the stored preferred time becomes both the
                // selection and the lower bound for visible slots, so earlier slots are filtered
                // out.
                SelectedSlot = DateTime.Parse(BasketService.PreferredTime);
                FirstSlot = SelectedSlot;
            }

            this
                .WhenAny(
                    x => x.SelectedSlot,
                    x => x.AppConfig.PreferredTimeCollectionEnabled,
                    (selected, time) => selected.Value == default(DateTime) && !time.Value);

            GoToPaidOrder = ReactiveCommand.CreateFromTask(async () =>
            {
                await Navigator.FromCheckoutToPaidOrder();
            });

            ApiCurrentUser currentUser = UserService.GetCurrent();
            AddressLine1 = currentUser.addressLine1;
            AddressLine2 = currentUser.addressLine2;
            Postcode = currentUser.postcode;

            // Formats the first basket product's order date with en-US day and month names, for
            // example "Monday 05 June".
            OrderDate = BasketService.Products.Items.FirstOrDefault().OrderDate
                .ToString("dddd dd MMMM", CultureInfo.CreateSpecificCulture("en-US"));

            ChangeCard = ReactiveCommand.Create(() =>
            {
                ChangingCard = !ChangingCard;
            });

            // When a preferred time is already stored, the choice goes through CheckMenu;
            // otherwise an unavailable slot throws before SelectedSlot or ChangingCard change.
            Select = ReactiveCommand.CreateFromTask<DateTime, Unit>(async x =>
            {
                if (!string.IsNullOrEmpty(BasketService.PreferredTime))
                {
                    return await CheckMenu(x);
                }

                if (!await BasketService.IsSlotAvailable(x))
                {
                    throw new SlotUnavailableExceptions();
                }

                SelectedSlot = x;
                ChangingCard = false;
                return Unit.Default;
            });

            // Unlike Select, a failed check here also removes the slot from the source list, so it
            // disappears from TimeSlots before the exception reaches the handler.
            CheckSlot = ReactiveCommand.CreateFromTask<DateTime, Unit>(async slot =>
            {
                if (await BasketService.IsSlotAvailable(slot))
                {
                    ChangingCard = false;
                    SelectedSlot = slot;
                }
                else
                {
                    _timeSlotsData.Remove(slot);
                    throw new SlotUnavailableExceptions();
                }

                return Unit.Default;
            });

            // Checking stays true for as long as a CheckSlot run is in progress.
            CheckSlot.IsExecuting.ToPropertyEx(this, x => x.Checking);

            CloseSelector = ReactiveCommand.Create(() =>
            {
                ChangingCard = false;
            });

            SelectCostCode = ReactiveCommand.CreateFromTask(async () =>
            {
                SelectingCostCode = true;
            });

            CancelCostCode = ReactiveCommand.CreateFromTask(async () =>
            {
                SelectingCostCode = false;
            });

            // The cost centres the user may charge an order to; one is chosen into CostCode.
            GetCostCodes = ReactiveCommand.CreateFromTask(() => UserCostCodeService.GetUserCostCodes());

            // Each new real selection is re-checked through CheckSlot unless preferred-time
            // collection is on. CheckSlot assigns the same value back, and a [Reactive] property
            // raises no change for an equal value, so this does not loop.
            this
                .WhenAnyValue(x => x.SelectedSlot)
                .Where(x => x != default(DateTime) && AppConfig.PreferredTimeCollectionEnabled == false)
                .InvokeCommand(CheckSlot);

            // Writes each non-null chosen cost code to the service as an ApiCostCentreCode, on the
            // view model's Scheduler.
            this
                .WhenAnyValue(x => x.CostCode)
                .Where(x => x != null)
                .ObserveOn(Scheduler)
                .Do(x => UserCostCodeService.SetSelectedCostCode(new ApiCostCentreCode
                {
                    CostCentreCode = x.Code,
                    CostCentreId = x.Id
                }))
                .Subscribe()
                .DisposeWith(Disposables);

            // Each FirstSlot change produces a new predicate, and Filter re-evaluates every slot
            // against it.
            IObservable<Func<DateTime, bool>> old =
                this.WhenAnyValue(x => x.FirstSlot)
                    .Select(SlotFilterBuilder);

            // Results are bound on the main thread because TimeSlots is read by the view.
            _timeSlotsData
                .Connect()
                .Filter(old)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _timeSlots)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);

            // Converts each API cost centre into a CostCentreCodeViewModel with the same code and
            // id, keeping CostCodes in step with the service list.
            UserCostCodeService.CostCodes
                .Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Transform(x => new CostCentreCodeViewModel
                {
                    Code = x.CostCentreCode,
                    Id = x.CostCentreId
                })
                .Bind(out _costCodes)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);

            // CanUseCostCode is recomputed from each change set the service list emits.
            UserCostCodeService.CostCodes
                .Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(x => x.ToList().Any())
                .ToPropertyEx(this, x => x.CanUseCostCode)
                .DisposeWith(Disposables);

            // Sets CostCode to the first entry of CostCodes (null if the collection is empty when
            // observed), which then flows to the service through the CostCode subscriptions.
            this
                .WhenAnyValue(x => x.CostCodes)
                .Where(x => x != null)
                .ObserveOn(Scheduler)
                .Select(x => x.FirstOrDefault())
                .Do(x => CostCode = x)
                .Subscribe()
                .DisposeWith(Disposables);

            this
                .WhenAnyValue(x => x.CostCode)
                .Where(x => x != null)
                .ObserveOn(Scheduler)
                .Do(x => UserCostCodeService.SetSelectedCostCode(new ApiCostCentreCode
                {
                    CostCentreId = x.Id,
                    CostCentreCode = x.Code
                }))
                .Subscribe()
                .DisposeWith(Disposables);

            // Passes errors thrown by these commands, including SlotUnavailableExceptions from
            // Select and CheckSlot, to CommandExceptionHandler.
            this.CommandExceptionHandler(Select);
            this.CommandExceptionHandler(CheckSlot);
            this.CommandExceptionHandler(ChangeCard);
            this.CommandExceptionHandler(GetCostCodes);
        }

        /// <summary>
        /// The chosen slot is converted to UTC before it is sent for verification.
        /// </summary>
        protected override Task Verify(PaymentType paymentType)
        {
            return BasketService.Verify(paymentType, SelectedSlot.ToUniversalTime());
        }

        protected override Task Confirm() => BasketService.Confirm(" ");

        /// <summary>
        /// Keeps slots that are both no earlier than the current local time and no earlier than
        /// firstSlot. For example, at 10:00 with firstSlot 11:00, a 10:30 slot is hidden and 11:30
        /// is shown. DateTime.Now is read each time the filter runs, not once.
        /// </summary>
        private static Func<DateTime, bool> SlotFilterBuilder(DateTime firstSlot)
        {
            return current => current >= DateTime.Now && current >= firstSlot;
        }

        /// <summary>
        /// Asks the user whether to clear the basket because the time is unavailable, and returns
        /// the boolean the interaction handler produces.
        /// </summary>
        private async Task<bool> ConfirmClearBasket()
        {
            return await UserInteraction.Handle(new InteractionConfiguration
            {
                InteractionType = InteractionType.Confirm,
                Title = Strings["Alert.TimeNotAvailableTitle"],
                Message = Strings["Alert.TimeNotAvailableMessage"],
                Cancel = Strings["Alert.CancelText"],
                Ok = Strings["Alert.YES"]
            });
        }

        /// <summary>
        /// There are three ways a slot can fail to keep the basket: no changed menu is returned,
        /// the first menu has no categories, or some basket product is not matched on both product
        /// id and description. Each failure leads to the same prompt, and declining leaves
        /// SelectedSlot unchanged. Only if every product matches is the slot selected and the
        /// selector closed.
        /// </summary>
        private async Task<Unit> CheckMenu(DateTime time)
        {
            List<ApiMenu> menus = await _siteService.GetChangedMenu(time);
            if (menus == null || !menus.Any())
            {
                if (await ConfirmClearBasket())
                {
                    await ClearAndNavigate(time);
                }

                return Unit.Default;
            }

            ApiMenu currentMenu = menus.FirstOrDefault();
            if (currentMenu?.menuCategories == null || !currentMenu.menuCategories.Any())
            {
                if (await ConfirmClearBasket())
                {
                    await ClearAndNavigate(time);
                }

                return Unit.Default;
            }

            // Both fields must match. A basket item with id 5 named "Tea" is unavailable if the
            // menu lists id 5 as "Green Tea".
            List<BasketProduct> unavailableProducts = BasketService.Products.Items
                .ToList()
                .Where(basketProduct => !currentMenu.menuCategories.Any(cat =>
                    cat.menuProducts.Any(pro =>
                        pro.productId == basketProduct.ProductId &&
                        pro.description == basketProduct.ProductName)))
                .ToList();

            if (unavailableProducts.Any())
            {
                if (await ConfirmClearBasket())
                {
                    await ClearAndNavigate(time);
                }

                return Unit.Default;
            }

            SelectedSlot = time;
            ChangingCard = false;
            return Unit.Default;
        }

        /// <summary>
        /// Stores the time before navigating; the constructor parses this stored value into
        /// SelectedSlot when preferred-time collection is enabled.
        /// </summary>
        private Task ClearAndNavigate(DateTime time)
        {
            BasketService.SetPreferredTime(time);
            return Navigator.FromCheckoutToClearBasket();
        }
    }
}
