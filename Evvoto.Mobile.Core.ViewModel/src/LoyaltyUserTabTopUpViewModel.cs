/*
 * Runs a top-up screen. Amount is stepped by the configured interval between the minimum and
 * maximum, formatted two ways for display, and handed to the payment navigation by TopUp once a
 * default card description exists. Returning to the screen, CheckPending reads the stored payment
 * result into Pending; only a non-null result chains TopUpApi and then UpdateUser. UpdateUser
 * shows the success dialog, resets Amount and clears the stored result. ChangeOrAddCard opens a
 * Judo web view on a freshly created pre-auth URL and then refetches the default card. IsBusy
 * combines the executing flags of TopUp, TopUpApi and UpdateUser.
 */
using System;
using System.Linq;
using System.Reactive;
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
    public class LoyaltyUserTabTopUpViewModel : BaseUserViewModel
    {
        readonly ICurrencyService _currencyService;
        readonly IUserBalanceService _userBalanceService;
        readonly IPaymentService _paymentService;
        readonly IUserTopUpService _userTopUpService;
        readonly IPaymentConfiguration _paymentConfiguration;
        readonly IJudoService _judoService;

        readonly bool _addCard;
        readonly string _addCardMessage;
        readonly string _addCardTitle;
        readonly string _addCardMessageSuccess;
        readonly bool _showTopUpAgain;
        readonly bool _showApiSuccess;
        readonly bool _autoTopUp;
        readonly bool _skipApiCheck;
        readonly bool _goToHome;
        /// <summary>
        /// The order matters: GetMatchingName returns the first entry whose lowercase text contains
        /// the given type, so "visa" yields "Visa" rather than "Visa Electron".
        /// </summary>
        static string[] Types = { "Other", "Visa", "Visa Electron", "Switch", "Solo", "Laser", "China Union Pay", "Discover", "Carnet", "Carte Bancaire", "Diners Club", "ELO", "Farmers cards", "Soriana", "True Rewards" };

        [Reactive]
        public string CurrencyBalance { get; set; }
        /// <summary>
        /// Nothing here sets it before the first successful top-up, so until then it starts at 0.
        /// </summary>
        [Reactive]
        public int Amount { get; set; }
        [Reactive]
        public bool Busy { get; set; }
        [Reactive]
        public ApiOrderPayResult Pending { get; set; }

        ObservableAsPropertyHelper<bool> _topUping;
        public bool TopUping => _topUping?.Value ?? false;

        ObservableAsPropertyHelper<string> _userCreditCardHelper;
        public string UserCreditCard => _userCreditCardHelper?.Value;

        ObservableAsPropertyHelper<string> _currencyAmount;
        public string CurrencyAmount => _currencyAmount?.Value;

        ObservableAsPropertyHelper<string> _currencyAmountNoDecimal;
        public string CurrencyAmountNoDecimal => _currencyAmountNoDecimal?.Value;

        ObservableAsPropertyHelper<bool> _canAdd;
        public bool CanAdd => _canAdd?.Value ?? false;

        ObservableAsPropertyHelper<bool> _canRemove;
        public bool CanRemove => _canRemove?.Value ?? false;

        ObservableAsPropertyHelper<bool> _topUpApiExecuting;
        public bool TopUpApiExecuting => _topUpApiExecuting?.Value ?? false;

        ObservableAsPropertyHelper<bool> _updatingUser;
        public bool UpdatingUser => _updatingUser?.Value ?? false;

        ObservableAsPropertyHelper<bool> _isBusy;
        public bool IsBusy => _isBusy?.Value ?? false;

        public ReactiveCommand<Unit, Unit> Load { get; }
        public ReactiveCommand<Unit, ApiUserCreditCard> GetDefaultCard { get; }
        public ReactiveCommand<Unit, Unit> Add { get; }
        public ReactiveCommand<Unit, Unit> Remove { get; }
        public ReactiveCommand<Unit, Unit> ChangeOrAddCard { get; }
        public ReactiveCommand<Unit, Unit> TopUp { get; }
        public ReactiveCommand<Unit, bool> CheckPending { get; }
        public ReactiveCommand<Unit, Unit> TopUpApi { get; }
        public ReactiveCommand<Unit, Unit> UpdateUser { get; }
        public ReactiveCommand<Unit, Unit> Finish { get; }
        public ReactiveCommand<Unit, Unit> Home { get; }

        public LoyaltyUserTabTopUpViewModel(IUserTopUpService userTopUpService = null, ICurrencyService currencyService = null, IUserBalanceService userBalanceService = null, IPaymentService paymentService = null, IPaymentConfiguration paymentConfiguration = null, IJudoService judoService = null)
            : base()
        {
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();
            _userTopUpService = userTopUpService ?? Locator.Current.GetService<IUserTopUpService>();
            _paymentService = paymentService ?? Locator.Current.GetService<IPaymentService>();
            _userBalanceService = userBalanceService ?? Locator.Current.GetService<IUserBalanceService>();
            _paymentConfiguration = paymentConfiguration ?? Locator.Current.GetService<IPaymentConfiguration>();
            _judoService = judoService ?? Locator.Current.GetService<IJudoService>();

            Load = ReactiveCommand.Create(() => { });
            GetDefaultCard = ReactiveCommand.CreateFromTask(() => _paymentService.GetDefault());
            // The can-execute checks compare the value before stepping. With minimum 10, maximum
            // 100 and interval 10, Add is disabled at 100 and Remove at 10.
            Add = ReactiveCommand.Create(AddExecute, this.WhenAny(x => x.Amount, CanAddUpdate));
            Remove = ReactiveCommand.Create(RemoveExecute, this.WhenAny(x => x.Amount, CanRemoveUpdate));
            // The pre-auth URL is awaited before the view model is pushed; when the push
            // completes, the default card is fetched again.
            ChangeOrAddCard = ReactiveCommand.CreateFromTask(async () => await Navigator.Push(new JudoWebViewModel { Url = await _judoService.CreatePreAuthUrl() }));
            // UserCreditCard is "" when there is no default card or none has been fetched yet, so
            // TopUp stays disabled until GetDefaultCard returns a card and Amount is positive.
            TopUp = ReactiveCommand.CreateFromTask(ShowConfirmation, this.WhenAny(x => x.UserCreditCard, x => x.Amount, (card, amount) => !string.IsNullOrEmpty(card.Value) && amount.Value > 0));
            // Reports only whether a result is stored; the chaining below works on its own read of
            // the result.
            CheckPending = ReactiveCommand.Create(() => _userTopUpService.Result != null);
            TopUpApi = ReactiveCommand.CreateFromTask(async () => 
            {
                await _userTopUpService.TopUp();
            });
            UpdateUser = ReactiveCommand.CreateFromTask(TopUpExecute);
            Finish = ReactiveCommand.CreateFromTask(async() =>
            {
                await Navigator.GoToHomeIndex(0);
            });
            Home = ReactiveCommand.CreateFromTask(() => Navigator.GoToHomeIndex(0));

            TopUp.IsExecuting
                .ToProperty(this, x => x.TopUping, out _topUping);
            // CurrencyAmount goes through the currency formatter, while CurrencyAmountNoDecimal
            // only joins symbol and integer. For example, symbol "£" and 25 give "£25".
            this.WhenAnyValue(x => x.Amount)
                .Select(x => _currencyService.Format((double)x))
                .ToProperty(this, x => x.CurrencyAmount, out _currencyAmount);
            this.WhenAnyValue(x => x.Amount)
                .Select(x => string.Format("{0}{1}", _currencyService.Symbol, x))
                .ToProperty(this, x => x.CurrencyAmountNoDecimal, out _currencyAmountNoDecimal);
            this.WhenAnyValue(x => x.Amount)
                .Select(amount => amount < _paymentConfiguration.MaximumTopUpAmount)
                .ToProperty(this, x => x.CanAdd, out _canAdd);
            this.WhenAnyValue(x => x.Amount)
                .Select(amount => amount > _paymentConfiguration.MinimumTopUpAmount)
                .ToProperty(this, x => x.CanRemove, out _canRemove);
            TopUpApi.IsExecuting
                .ToProperty(this, x => x.TopUpApiExecuting, out _topUpApiExecuting);
            UpdateUser.IsExecuting
                .ToProperty(this, x => x.UpdatingUser, out _updatingUser);

            // Builds e.g. "Visa - **** 1234" from card type "visa_debit" and last digits "1234".
            GetDefaultCard.Select(x => x == null ? "" : GetMatchingName(x.cardType) + " - **** " + x.lastDigits)
                .ToProperty(this, x => x.UserCreditCard, out _userCreditCardHelper);

            // True while any of the three commands runs, so one flag covers picking the amount,
            // sending the top-up and confirming it.
            this.WhenAnyValue(x => x.TopUping, x => x.TopUpApiExecuting, x => x.UpdatingUser)
                .Select(x => x.Item1 || x.Item2 || x.Item3)
                .ToProperty(this, x => x.IsBusy, out _isBusy);

            // Recomputed when either the balance or the current currency changes, so a currency
            // switch reformats the existing balance.
            this.WhenAnyValue(x => x._userBalanceService.Balance, x => x._currencyService.Current).Subscribe(x => CurrencyBalance = _currencyService.Format(x.Item1));

            // Pending is read from UserTopUpService.Result as a side effect of the filter; only when
            // it is not null is the paid top-up sent to the card, then confirmed.
            CheckPending.Select(x => Unit.Default).Where(unit =>
            {
                Pending = UserTopUpService.Result;
                return Pending != null;
            }).InvokeCommand(TopUpApi);
            // A ReactiveCommand emits no result when it throws, so UpdateUser and its success
            // dialog run only after TopUp completes without an exception.
            TopUpApi.InvokeCommand(UpdateUser);
            // Runs after the web view push completes, refreshing UserCreditCard and with it
            // TopUp's can-execute.
            ChangeOrAddCard.Select(x => Unit.Default).InvokeCommand(GetDefaultCard);

            this.CommandExceptionHandler(GetDefaultCard);
            this.CommandExceptionHandler(CheckPending);
            this.CommandExceptionHandler(Add, Remove, ChangeOrAddCard, TopUp, TopUpApi, UpdateUser, Finish, Home);
        }
        /// <summary>
        /// Blank input gives "Other". Otherwise only the text before the first underscore is used,
        /// matched case-insensitively as a substring of the list entries. For example, "electron_x"
        /// becomes "electron", which matches "Visa Electron", and an unmatched type also gives
        /// "Other".
        /// </summary>
        public static string GetMatchingName(string type)
        {
            if (string.IsNullOrWhiteSpace(type))
            {
                return "Other";
            }
            type = type.Contains("_") ? type.Split('_')[0] : type;
            var match = Types.FirstOrDefault(t => t.ToLower().Contains(type.ToLower()));
            if (!string.IsNullOrWhiteSpace(match))
            {
                return match;
            }
            return "Other";
        }
        async Task ShowConfirmation()
        {
            // Only navigates with the current Amount; the payment result is read later through
            // CheckPending.
            await Navigator.FromTopUpToPay(Amount);
        }
        bool CanAddUpdate(IObservedChange<LoyaltyUserTabTopUpViewModel, int> amount)
        {
            return amount.Value < _paymentConfiguration.MaximumTopUpAmount;
        }
        void AddExecute()
        {
            Amount += _paymentConfiguration.TopUpInterval;
        }
        bool CanRemoveUpdate(IObservedChange<LoyaltyUserTabTopUpViewModel, int> amount)
        {
            return amount.Value > _paymentConfiguration.MinimumTopUpAmount;
        }
        void RemoveExecute()
        {
            Amount -= _paymentConfiguration.TopUpInterval;
        }

        /// <summary>
        /// The amount text is built before Amount is reset, so the dialog shows the amount actually
        /// topped up. Awaiting the interaction waits for the dialog to close before the reset.
        /// </summary>
        async Task TopUpExecute()
        {
            string amount = $"{_currencyService.Symbol}{Amount}";
            await InteractionExtensions.SafeHandle(UserInteraction, new InteractionConfiguration { Cancel = Strings["Alert.OkText"], InteractionType = InteractionType.Complicated, Message = "Alert.TopUpSuccess".Translate(amount) })
                .ObserveOn(RxApp.MainThreadScheduler);
            Amount = _paymentConfiguration.DefaultTopUpAmount;
            // Clearing the stored result makes later CheckPending runs return false, so the same
            // payment is not sent twice.
            _userTopUpService.SetResult(null);
            Busy = false;
        }
    }
}
