/*
 * Runs a checkout screen. Load refreshes the user's balance and totals the basket, including
 * extras, promotion discounts and any delivery surcharge. From that total it decides which payment
 * options are open, and it shows the site name and today's ordering hours. Each pay command calls
 * the subclass's Verify with a payment type. Points, balance and cost code then go straight on to
 * ConfirmOrder, which calls the subclass's Confirm and navigates to a paid screen. Card payments
 * instead clear the basket's pay result and open a pay page. Paying and Confirming are busy flags
 * built from the commands' IsExecuting streams.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using DynamicData;
using DynamicData.Binding;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System.Collections.ObjectModel;
using System.Linq;
using Evvoto.Mobile.Core.Models;

namespace Evvoto.Mobile.Core.ViewModel
{
    public abstract class BaseCheckoutViewModel : BaseUserViewModel
    {
        protected IBasketService BasketService;
        protected ICurrencyService CurrencyService;
        protected IPaymentService PaymentService;
        protected ISiteService SiteService;
        protected IUserBalanceService UserBalanceService;
        protected IPlatformPaymentService PlatformPaymentService;
        protected IUserCostCodeService UserCostCodeService;

        /// <summary>
        /// Read-only view of the basket's products, kept in step by the Bind set up in the
        /// constructor.
        /// </summary>
        readonly ReadOnlyObservableCollection<BasketProduct> _items;

        /// <summary>
        /// Hook run by every pay command with its payment type; the card paths read
        /// BasketService.OrderVerify or MultipleOrderVerify's priceTotal right after it returns.
        /// </summary>
        protected abstract Task Verify(PaymentType paymentType);

        /// <summary>
        /// Hook run by ConfirmOrder before it navigates; if it throws, no navigation happens.
        /// </summary>
        protected abstract Task Confirm();

        [Reactive] public string Points { get; set; }

        [Reactive] public string TotalPrice { get; set; }

        [Reactive] public decimal TotalDecimalPrice { get; set; }

        [Reactive] public string TotalDiscount { get; set; }

        [Reactive] public string SiteName { get; set; }

        [Reactive] public string OrderingTime { get; set; }

        [Reactive] public bool CanPayWithPoints { get; set; }

        [Reactive] public bool CanPayWithBalance { get; set; }

        [Reactive] public string PayWithPointsText { get; set; }

        [Reactive] public string PayWithBalanceText { get; set; }

        [Reactive] public string MinimumAmountNotReachedMessage { get; set; }

        [Reactive] public bool MinimumAmountNotReached { get; set; }

        public ReadOnlyObservableCollection<BasketProduct> Items => _items;

        public string Today { get; set; }

        readonly ObservableAsPropertyHelper<bool> _paying;
        /// <summary>
        /// The null checks let these getters be read before the constructor has assigned the
        /// helpers, giving false or null then.
        /// </summary>
        public bool Paying => _paying?.Value ?? default(bool);

        readonly ObservableAsPropertyHelper<bool> _confirming;
        public bool Confirming => _confirming?.Value ?? default(bool);

        readonly ObservableAsPropertyHelper<string> _userCreditCard;
        public string UserCreditCard => _userCreditCard?.Value;

        public ReactiveCommand<Unit, Unit> Load { get; }

        public ReactiveCommand<Unit, Unit> PayWithDefault { get; }

        public ReactiveCommand<Unit, Unit> PayMultipleWithDefault { get; }

        public ReactiveCommand<Unit, Unit> PayWithPoints { get; }

        public ReactiveCommand<Unit, Unit> PayWithBalance { get; }

        public ReactiveCommand<Unit, Unit> PayWithPlatform { get; }

        public ReactiveCommand<Unit, Unit> PayWithCostCode { get; }

        public ReactiveCommand<Unit, Unit> OtherMethod { get; }

        public ReactiveCommand<Unit, Unit> GetPoints { get; }

        public ReactiveCommand<Unit, ApiUserCreditCard> GetDefaultCard { get; }

        public ReactiveCommand<Unit, Unit> ConfirmOrder { get; }

        public ReactiveCommand<Unit, Unit> ConfirmMultipleOrder { get; }

        public ReactiveCommand<Unit, Unit> PlatformPaymentFailed { get; }

        protected BaseCheckoutViewModel(IBasketService basketService = null, ICurrencyService currencyService = null,
            IPaymentService paymentService = null, ISiteService siteService = null, IUserBalanceService userBalanceService = null,
            IPlatformPaymentService platformPaymentService = null, IUserCostCodeService userCostCodeService = null)
        {
            // Each service falls back to Splat's Locator when the caller passes none.
            BasketService = basketService ?? Locator.Current.GetService<IBasketService>();
            CurrencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();
            PaymentService = paymentService ?? Locator.Current.GetService<IPaymentService>();
            SiteService = siteService ?? Locator.Current.GetService<ISiteService>();
            UserBalanceService = userBalanceService ?? Locator.Current.GetService<IUserBalanceService>();
            PlatformPaymentService = platformPaymentService ?? Locator.Current.GetService<IPlatformPaymentService>();
            UserCostCodeService = userCostCodeService ?? Locator.Current.GetService<IUserCostCodeService>();

            // Full weekday name, two-digit day and full month name, in the current culture.
            Today = DateTime.Today.ToString("dddd dd MMMM");
            // Keeps _items following every change to the basket's product list; the subscription
            // is disposed along with the view model.
            BasketService.Products.Connect().Bind(out _items).Subscribe().DisposeWith(Disposables);

            // Loading the checkout reads the card's points again first (paying with points depends on them),
            // and then asks for the points the order earns and the saved card it can be paid with.
            Load = ReactiveCommand.CreateFromTask(async () =>
            {
                await UserBalanceService.Init();
                await LoadExecute();
            });
            GetPoints = ReactiveCommand.CreateFromTask(GetPointsExecute);
            GetDefaultCard = ReactiveCommand.CreateFromTask(() => PaymentService.GetDefault());
            // A card becomes its matched type name plus the last digits, e.g. "<name> - ****
            // 1234"; a null card gives null.
            _userCreditCard = GetDefaultCard
                .Select(card => card == null ? null : LoyaltyUserTabTopUpViewModel.GetMatchingName(card.cardType) + " - **** " + card.lastDigits)
                .ToProperty(this, x => x.UserCreditCard);
            // Each completed Load triggers both commands; InvokeCommand skips a target that cannot
            // execute, for instance one still running.
            Load.InvokeCommand(GetPoints);
            Load.InvokeCommand(GetDefaultCard);

            PayWithDefault = ReactiveCommand.CreateFromTask(PayWithDefaultExecute);
            PayMultipleWithDefault = ReactiveCommand.CreateFromTask(PayMultipleWithDefaultExecute);
            // Points and balance are enabled only while the last LoadExecute found enough of them
            // to cover the total.
            PayWithPoints = ReactiveCommand.CreateFromTask(PayWithPointsExecute, this.WhenAnyValue(x => x.CanPayWithPoints));
            PayWithBalance = ReactiveCommand.CreateFromTask(PayWithBalanceExecute, this.WhenAnyValue(x => x.CanPayWithBalance));
            PayWithCostCode = ReactiveCommand.CreateFromTask(PayWithCostCodeExecute);
            PayWithPlatform = ReactiveCommand.CreateFromTask(PayWithPlatformExecute);
            PlatformPaymentFailed = ReactiveCommand.CreateFromTask(PlatformPaymentFailedExecute);
            OtherMethod = ReactiveCommand.CreateFromTask(OtherMethodExecute);

            // A payment made here (points, balance, cost code) confirms the order at once.
            ConfirmOrder = ReactiveCommand.CreateFromTask(ConfirmOrderExecute);
            // Both names refer to one command instance, so they share execution state, the
            // Confirming flag and error handling.
            ConfirmMultipleOrder = ConfirmOrder;
            // A pay command that throws emits no result, so a failed Verify never reaches
            // ConfirmOrder.
            PayWithPoints.Merge(PayWithBalance).Merge(PayWithCostCode).InvokeCommand(ConfirmOrder);

            // IsExecuting starts with false, so CombineLatest emits at once; e.g. only
            // PayWithBalance running gives [F,F,F,T,F,F] and Paying is true. PlatformPaymentFailed
            // and OtherMethod do not count.
            _paying = Observable.CombineLatest(PayWithDefault.IsExecuting, PayMultipleWithDefault.IsExecuting, PayWithPoints.IsExecuting,
                    PayWithBalance.IsExecuting, PayWithCostCode.IsExecuting, PayWithPlatform.IsExecuting)
                .Select(executing => executing.Any(x => x))
                .ToProperty(this, x => x.Paying);
            _confirming = ConfirmOrder.IsExecuting.ToProperty(this, x => x.Confirming);

            // The Judo page hands a card payment's result to the basket before it goes back, so the result is in
            // place when the checkout shows (and loads) again: a paid one confirms the order; a declined one gives none.
            Load.Where(_ => BasketService.PaymentType == PaymentType.Card && BasketService.OrderPayResult != null)
                .InvokeCommand(ConfirmOrder);

            // GetDefaultCard, whose output is a card rather than Unit, is registered in a call of
            // its own.
            CommandExceptionHandler(Load, GetPoints, PayWithDefault, PayMultipleWithDefault, PayWithPoints, PayWithBalance,
                PayWithCostCode, PayWithPlatform, PlatformPaymentFailed, OtherMethod, ConfirmOrder);
            CommandExceptionHandler(GetDefaultCard);
        }

        /// <summary>
        /// Sets totals and payment availability first, then the site details, so the payment flags
        /// are already set if the site lookup fails.
        /// </summary>
        private async Task LoadExecute()
        {
            var user = UserService.GetCurrent();

            // Per product, a single extra counts once and a multiple one counts price × quantity;
            // e.g. ProductPrice 5.00 with a single extra 0.50 and a multiple extra 0.20 × 3 gives
            // 5.00 + 0.50 + 0.60 = 6.10.
            var basketPrice = BasketService.Products.Items.Select(product =>
                product.Extras.Select(e => !e.IsMultiple ? e.Price : e.Price * e.Quantity).Sum() + product.ProductPrice).Sum();

            // With no promotion enquiries the discount is shown as zero; otherwise their
            // discountValue sum is shown and subtracted.
            if (BasketService.PromotionEnquiries != null && BasketService.PromotionEnquiries.Any()) {
                var promotionDiscount = BasketService.PromotionEnquiries.Sum(x => x.discountValue);
                basketPrice -= promotionDiscount;
                TotalDiscount = CurrencyService.Format(promotionDiscount);
            }
            else {
                TotalDiscount = CurrencyService.Format(0);
            }

            // TotalDecimalPrice is what platform payment charges: the discounted basket, plus any
            // delivery charge added below.
            TotalDecimalPrice = basketPrice;
            TotalPrice = CurrencyService.Format(basketPrice);

            // Skipped when both delivery charges are zero. Otherwise, with minimum 10, automatic 2
            // and a basket of 8, the message shows and the total becomes 10.
            if (!(BasketService.DeliveryLocationAutomaticCharge == 0 && BasketService.DeliveryLocationMinimumCharge == 0) &&
                basketPrice < BasketService.DeliveryLocationMinimumCharge) {
                MinimumAmountNotReachedMessage = "Basket.MinimumCostNotReached".Translate(
                    CurrencyService.Format(BasketService.DeliveryLocationMinimumCharge),
                    CurrencyService.Format(BasketService.DeliveryLocationAutomaticCharge)
                );
                MinimumAmountNotReached = true;
                basketPrice += BasketService.DeliveryLocationAutomaticCharge;
                TotalDecimalPrice = basketPrice;
                TotalPrice = CurrencyService.Format(basketPrice);
            }
            else {
                MinimumAmountNotReached = false;
            }

            // Both checks use the total after any surcharge; the code treats 100 points as one
            // currency unit, so 1250 points cover a total of 12.50.
            CanPayWithBalance = (UserBalanceService.Balance >= (double)basketPrice);
            CanPayWithPoints = ((UserBalanceService.Points / 100.0) >= (double)basketPrice);

            // The texts are only written when the option is allowed; otherwise they keep their
            // earlier values.
            if (CanPayWithPoints) {
                PayWithPointsText = "Checkout.PayWithPoints".Translate(TotalPrice);
            }

            if (CanPayWithBalance) {
                PayWithBalanceText = "Checkout.PayWithBalance".Translate(TotalPrice);
            }


            var site = await SiteService.GetCurrent();
            SiteName = site.description;
            var siteTimes = site.siteTimes;
            // DayOfWeek counts Sunday as 0, so it is mapped to 7, giving Monday = 1 through Sunday
            // = 7 for the lookup in siteTimes.
            var currentDayOfWeek = (int)DateTime.Today.DayOfWeek;
            var parsed = currentDayOfWeek == 0 ? 7 : currentDayOfWeek;
            var siteTime = siteTimes.FirstOrDefault(x => x.dayOfWeek == parsed);
            // A site with no entry for today shows no ordering time.
            if (siteTime != null) {
                OrderingTime = siteTime.startTimeOrdering + " - " + siteTime.endTimeOrdering;
            }

        }

        private async Task GetPointsExecute()
        {
            var points = await BasketService.GetPoints();
            // E.g. 150 becomes "150pts".
            Points = $"{points}pts";
        }

        private async Task PlatformPaymentFailedExecute()
        {
            // Shows the platform service's Error text in an alert with a single "Ok" button.
            await UserInteraction.SafeHandle(new InteractionConfiguration {
                InteractionType = InteractionType.Alert,
                Title = "Payment Failed",
                Cancel = "Ok",
                Message = PlatformPaymentService.Error
            });
        }

        private Task OtherMethodExecute()
        {
            return Navigator.Push<UserPaymentsViewModel>(false);
        }

        private async Task PayWithDefaultExecute()
        {
            await Verify(PaymentType.Card);
            // A verified total of zero or less stops here without opening the pay page, and
            // PayWithDefault is not merged into ConfirmOrder, so nothing is confirmed by this
            // path.
            if (BasketService.OrderVerify.priceTotal <= 0) {
                return;
            }
            // Clearing the result first means a later Load only confirms once the pay page has
            // stored a new one.
            BasketService.SetPayResult(null);
            await Navigator.FromCheckoutToPay();
        }

        private async Task PayMultipleWithDefaultExecute()
        {
            await Verify(PaymentType.Card);
            if (BasketService.MultipleOrderVerify.priceTotal <= 0) {
                return;
            }
            BasketService.SetPayResult(null);
            await Navigator.FromCheckoutToMultipleOrderPay();
        }

        private async Task PayWithPlatformExecute()
        {
            // Charges the TotalDecimalPrice from the last LoadExecute, without Verify, and this
            // command does not lead to ConfirmOrder.
            await PlatformPaymentService.Pay(TotalDecimalPrice);
        }

        private async Task PayWithPointsExecute()
        {
            await Verify(PaymentType.Points);
        }

        private async Task PayWithBalanceExecute()
        {
            await Verify(PaymentType.Balance);
        }

        private async Task PayWithCostCodeExecute()
        {
            await Verify(PaymentType.CostCode);
        }

        private async Task ConfirmOrderExecute()
        {
            await Confirm();
            // Delivery leads to the multiple-order confirmation screen; every other value
            // leads to the single-order one.
            if (SiteService.DeliveryOption == (int)BasketDelivery.Delivery) {
                await Navigator.FromCheckoutToPaidMultipleOrder();
                return;
            }
            await Navigator.FromCheckoutToPaidOrder();
        }
    }
}
