/*
 * Drives a loyalty card top-up screen: the amount moves in fixed steps between configured limits,
 * the default payment card is shown as a label, and paying hands the amount to a payment page.
 * Load feeds GetDefaultCard, whose result becomes the card label, and that label together with a
 * positive amount enables TopUp. CheckPending reads a stored paid result. When one exists, it
 * chains into TopUpApi, and each completion of TopUpApi starts UpdateUser. The three running flags
 * are merged into IsBusy, and the balance is re-formatted whenever the balance service reports a
 * new value.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class LoyaltyUserTopUpViewModel : BaseUserViewModel
    {
        /// <summary>
        /// Order matters here. GetMatchingName returns the first entry that contains the search
        /// term, and Other comes first, so an empty term maps to it.
        /// </summary>
        private static string[] Types = new[]
        {
            "Other",
            "Visa",
            "Visa Electron",
            "Switch",
            "Solo",
            "Laser",
            "China Union Pay",
            "Discover",
            "Carnet",
            "Carte Bancaire",
            "Diners Club",
            "ELO",
            "Farmers cards",
            "Soriana",
            "True Rewards"
        };
        private readonly ICurrencyService _currencyService;
        private readonly IUserBalanceService _userBalanceService;
        private readonly IPaymentService _paymentService;
        private readonly IUserTopUpService _userTopUpService;
        private readonly IPaymentConfiguration _paymentConfiguration;

        readonly bool debugging;
        readonly string result;
        readonly string error;
        readonly string resultPath;
        readonly bool getDefaultCardOnActivation = true;
        readonly bool addUserCardOnLoad = true;
        readonly bool removeUserCardOnLoad = true;
        readonly bool checkIfUserIsTopUpOnLoad = true;
        readonly bool signTermsOnActivation = true;

        private ObservableAsPropertyHelper<bool> _topUping;
        private ObservableAsPropertyHelper<string> _userCreditCard;
        private ObservableAsPropertyHelper<string> _currencyAmount;
        private ObservableAsPropertyHelper<string> _currencyAmountNoDecimal;
        private ObservableAsPropertyHelper<bool> _canAdd;
        private ObservableAsPropertyHelper<bool> _canRemove;
        private ObservableAsPropertyHelper<bool> _topUpApiExecuting;
        private ObservableAsPropertyHelper<bool> _updatingUser;
        private ObservableAsPropertyHelper<bool> _isBusy;

        [Reactive] public string CurrencyBalance { get; set; }
        [Reactive] public int Amount { get; set; }
        [Reactive] public bool Busy { get; set; }
        [Reactive] public ApiOrderPayResult Pending { get; set; }
        /// <summary>
        /// Each helper is assigned by ToProperty in the constructor. Until then these properties
        /// read false or null instead of throwing.
        /// </summary>
        public bool TopUping => _topUping?.Value ?? false;
        public string UserCreditCard => _userCreditCard?.Value;
        public string CurrencyAmount => _currencyAmount?.Value;
        public string CurrencyAmountNoDecimal => _currencyAmountNoDecimal?.Value;
        public bool CanAdd => _canAdd?.Value ?? false;
        public bool CanRemove => _canRemove?.Value ?? false;
        public bool TopUpApiExecuting => _topUpApiExecuting?.Value ?? false;
        public bool UpdatingUser => _updatingUser?.Value ?? false;
        public bool IsBusy => _isBusy?.Value ?? false;

        public ReactiveCommand<Unit, Unit> Load { get; }
        public ReactiveCommand<Unit, ApiUserCreditCard> GetDefaultCard { get; }
        public ReactiveCommand<Unit, Unit> Add { get; }
        public ReactiveCommand<Unit, Unit> Remove { get; }
        public ReactiveCommand<Unit, Unit> ChangeOrAddCard { get; }
        public ReactiveCommand<Unit, Unit> TopUp { get; }
        public ReactiveCommand<Unit, Unit> TopUpApi { get; }
        public ReactiveCommand<Unit, Unit> UpdateUser { get; }
        public ReactiveCommand<Unit, Unit> Finish { get; }
        public ReactiveCommand<Unit, bool> CheckPending { get; }

        /// <summary>
        /// The member steps the amount within the configured limits and pays it on the card payment
        /// page (TopUp); back on this screen, CheckPending finds the paid top-up, which is sent to the
        /// card (TopUpApi) and confirmed (UpdateUser).
        /// </summary>
        public LoyaltyUserTopUpViewModel(IUserTopUpService userTopUpService = null, ICurrencyService currencyService = null, IUserBalanceService userBalanceService = null,
            IPaymentService paymentService = null, IPaymentConfiguration paymentConfiguration = null)
            : base()
        {
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();
            _userTopUpService = userTopUpService ?? Locator.Current.GetService<IUserTopUpService>();
            _paymentService = paymentService ?? Locator.Current.GetService<IPaymentService>();
            _userBalanceService = userBalanceService ?? Locator.Current.GetService<IUserBalanceService>();
            _paymentConfiguration = paymentConfiguration ?? Locator.Current.GetService<IPaymentConfiguration>();
            // The amount is set before the commands are built, so the first CanExecute checks and
            // formatted amounts see the default rather than zero.
            Amount = _paymentConfiguration.DefaultTopUpAmount;

            // Load does no work itself. Invoking it pulls the default card through the
            // InvokeCommand link further down.
            Load = ReactiveCommand.Create(() => { });
            GetDefaultCard = ReactiveCommand.CreateFromTask(() => _paymentService.GetDefault());
            // Add stays enabled while Amount is strictly below the maximum, and Remove while it is
            // strictly above the minimum. For example, with a minimum of 10, Remove turns off once
            // Amount reaches 10.
            Add = ReactiveCommand.Create(AddTopUpAmount, this.WhenAny(x => x.Amount, CanNotGoAboveMaximumAmount));
            Remove = ReactiveCommand.Create(RemoveTopUpAmount, this.WhenAny(x => x.Amount, CanNotGoBelowMinimumAmount));
            // A card is added, or another one made the default, on the saved cards screen.
            ChangeOrAddCard = ReactiveCommand.CreateFromTask(() => Navigator.Push<UserPaymentsViewModel>(false));
            // Paying needs a default card and a positive amount.
            TopUp = ReactiveCommand.CreateFromTask(Pay, this.WhenAny(x => x.UserCreditCard, x => x.Amount, (card, amount) => !string.IsNullOrEmpty(card.Value) && amount.Value > 0));
            // Returns true only when a paid result is waiting, and only a true value is passed on
            // to TopUpApi below.
            CheckPending = ReactiveCommand.Create<Unit, bool>(OnActivation);
            TopUpApi = ReactiveCommand.CreateFromTask(ExecuteTopUp);
            UpdateUser = ReactiveCommand.CreateFromTask(ShowTopUpConfirmation);
            Finish = ReactiveCommand.CreateFromTask(() => Navigator.FromTopUpToTabHome());

            // IsExecuting is true while each command's task runs. These three flags are ORed into
            // IsBusy, so the screen counts as busy from paying through to confirmation.
            TopUp.IsExecuting.ToProperty(this, x => x.TopUping, out _topUping);
            TopUpApi.IsExecuting.ToProperty(this, x => x.TopUpApiExecuting, out _topUpApiExecuting);
            UpdateUser.IsExecuting.ToProperty(this, x => x.UpdatingUser, out _updatingUser);
            this.WhenAnyValue(x => x.TopUping, x => x.TopUpApiExecuting, x => x.UpdatingUser, (paying, sending, confirming) => paying || sending || confirming)
                .ToProperty(this, x => x.IsBusy, out _isBusy);
            // A null default card gives an empty label, which keeps TopUp disabled. Otherwise the
            // label is the matched type name plus the last digits: type visa_debit and digits 1234
            // give Visa - **** 1234.
            GetDefaultCard.Select(x => x == null ? "" : GetMatchingName(x.cardType) + " - **** " + x.lastDigits)
                .ToProperty(this, x => x.UserCreditCard, out _userCreditCard);
            // CurrencyAmount uses the service's full formatting, while CurrencyAmountNoDecimal
            // just puts the currency symbol before the whole number.
            this.WhenAnyValue(x => x.Amount).Select(CurrencyFormat).ToProperty(this, x => x.CurrencyAmount, out _currencyAmount);
            this.WhenAnyValue(x => x.Amount).Select(Symbol).ToProperty(this, x => x.CurrencyAmountNoDecimal, out _currencyAmountNoDecimal);
            this.WhenAny(x => x.Amount, CanNotGoAboveMaximumAmount).ToProperty(this, x => x.CanAdd, out _canAdd);
            this.WhenAny(x => x.Amount, CanNotGoBelowMinimumAmount).ToProperty(this, x => x.CanRemove, out _canRemove);

            // The starting balance is captured once and paired with each new value. The current
            // balance is formatted straight away, because WhenAnyValue emits the present value on
            // subscribe.
            var initial = _userBalanceService.Balance;
            this.WhenAnyValue(x => x._userBalanceService.Balance)
                .Select(current => (current, initial))
                .Subscribe(UpdateFormatBalance)
                .DisposeWith(Disposables);

            // Each Load execution pushes its Unit output into GetDefaultCard, so the card label
            // refreshes whenever Load runs.
            Load.InvokeCommand(GetDefaultCard);
            // The JudoPay SDK's top-up page hands its paid result to the service and takes it back at once: the result is
            // kept there, as the card payment web page's is, for CheckPending to find when this screen shows again.
            this.WhenAnyValue(x => x._userTopUpService.Result).Where(x => x != null).ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x => _userTopUpService.SetResult(x))
                .DisposeWith(Disposables);
            // Only a true CheckPending result starts TopUpApi, and each TopUpApi completion then
            // starts UpdateUser. If TopUpApi throws, it emits nothing, so UpdateUser does not run.
            CheckPending.Where(x => x).Select(x => Unit.Default).InvokeCommand(TopUpApi);
            TopUpApi.InvokeCommand(UpdateUser);

            this.CommandExceptionHandler(GetDefaultCard);
            this.CommandExceptionHandler(CheckPending);
            this.CommandExceptionHandler(Load, Add, Remove, ChangeOrAddCard, TopUp, TopUpApi, UpdateUser, Finish);
        }


        /// <summary>
        /// Reduces a card type code to a display name. Blank input gives Other. Otherwise anything
        /// from the first underscore on is dropped, and the first Types entry containing the rest,
        /// ignoring case, is returned, else Other. For example, _x leaves an empty prefix, which
        /// matches Other first.
        /// </summary>
        public static string GetMatchingName(string type)
        {
            if (string.IsNullOrWhiteSpace(type))
            {
                return "Other";
            }

            type = type.Contains("_") ? type.Split('_')[0] : type;

            var matching = Types.FirstOrDefault(t => t.ToLower().Contains(type.ToLower()));

            if (!string.IsNullOrWhiteSpace(matching))
            {
                return matching;
            }

            return "Other";
        }

        /// <summary>
        /// Only navigates, passing the current amount to the payment page. The top-up is sent
        /// later, through TopUpApi.
        /// </summary>
        private async Task Pay()
        {
            await Navigator.FromTopUpToPay(Amount);
        }

        private bool CanNotGoAboveMaximumAmount(IObservedChange<LoyaltyUserTopUpViewModel, int> amount)
        {
            return amount.Value < _paymentConfiguration.MaximumTopUpAmount;
        }

        /// <summary>
        /// Steps by the configured interval, as RemoveTopUpAmount does in the other direction. The
        /// limits are checked only through the commands' CanExecute, not here.
        /// </summary>
        private void AddTopUpAmount()
        {
            Amount += _paymentConfiguration.TopUpInterval;
        }


        private bool CanNotGoBelowMinimumAmount(IObservedChange<LoyaltyUserTopUpViewModel, int> amount)
        {
            return amount.Value > _paymentConfiguration.MinimumTopUpAmount;
        }

        private void RemoveTopUpAmount()
        {
            Amount -= _paymentConfiguration.TopUpInterval;
        }

        /// <summary>
        /// Runs after TopUpApi completes. The alert shows the symbol and the whole amount, and only
        /// after it is dismissed is the amount reset to the default and the top-up service's result
        /// cleared.
        /// </summary>
        private async Task ShowTopUpConfirmation()
        {
            var amount = $"{_currencyService.Symbol}{Amount}";
            // The await waits for the alert interaction to finish on the main thread scheduler, so
            // the resets below happen only after the user closes it.
            await UserInteraction
                .SafeHandle(new InteractionConfiguration
                {
                    Cancel = Strings["Alert.OkText"],
                    InteractionType = InteractionType.Alert,
                    Message = "Alert.TopUpSuccess".Translate(amount)
                })
                .ObserveOn(RxApp.MainThreadScheduler).ToTask();
            Amount = _paymentConfiguration.DefaultTopUpAmount;
            _userTopUpService.SetResult(null);
            Busy = false;
        }

        /// <summary>
        /// Sends the paid top-up through the service. Any exception surfaces as a failed TopUpApi
        /// execution, which stops the chain into UpdateUser.
        /// </summary>
        private async Task ExecuteTopUp()
        {
            await _userTopUpService.TopUp();
        }

        /// <summary>
        /// Stores any waiting result in Pending so the screen can read it, and reports whether
        /// there was one.
        /// </summary>
        private bool OnActivation(Unit unit)
        {
            Pending = UserTopUpService.Result;

            return Pending != null;
        }

        private string CurrencyFormat(int x)
        {
            return _currencyService.Format(x);
        }

        private string Symbol(int x)
        {
            return $"{_currencyService.Symbol}{x}";
        }

        private void UpdateFormatBalance((double current, double initial) x)
        {
            CurrencyBalance = _currencyService.Format(x.current);
        }
    }
}
