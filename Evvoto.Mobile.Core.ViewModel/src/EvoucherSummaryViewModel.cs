/*
 * Runs the summary and payment of the e-voucher chosen on the purchase screen. Load reads
 * EvoucherService.Selected into Current, and every Load result starts LoadPayment for the default
 * card. A non-null result also starts Verify, which creates the order in the service; Description
 * and Price come from the same result. EvoucherNew is read back after Verify, and its
 * transactionRef becomes OrderNumber. Pay is enabled only once both a card type and an order
 * number exist, and Confirm completes the order afterwards. IsBusy is true while Load, Verify or
 * Confirm runs.
 */
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.ViewModel
{
    public partial class EvoucherSummaryViewModel : EvoucherBaseViewModel
    {
        private readonly ICurrencyService _currencyService;
        private readonly IPaymentEvoucherService _paymentService;

        private readonly ApiEvoucher _currentSelected;
        private readonly ApiUserCreditCard _userCard;

        private readonly bool _shouldReset;

        private readonly bool _showCancel;
        private readonly bool _showDelete;
        private readonly bool _showRetry;

        private readonly string _cancelMessage;
        private readonly string _cancelTitle;
        private readonly string _deleteMessage;

        private readonly ApiEvoucherNew _paymentEvoucher;

        private readonly string _transactionRef;

        public EvoucherSummaryViewModel(ICurrencyService currencyService = null, IPaymentEvoucherService paymentService = null) : base()
        {
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();
            _paymentService = paymentService ?? Locator.Current.GetService<IPaymentEvoucherService>();

            #region Observables

            // Pay stays disabled until both strings are non-empty. An empty card from LoadPayment,
            // or no order yet from Verify, keeps it off.
            IObservable<bool> CanExecutePay()
                => this
                    .WhenAny(s => s.DefaultCardType, s => s.OrderNumber, (card, order) => !string.IsNullOrEmpty(card.Value) && !string.IsNullOrEmpty(order.Value));

            #endregion

            Load = ReactiveCommand.Create(LoadExecute);

            Load.ToPropertyEx(this, s => s.Current);

            LoadPayment = ReactiveCommand.CreateFromTask(LoadPaymentExecute);

            // A null default card becomes an empty ApiUserCreditCard, whose missing card type
            // still keeps Pay disabled.
            LoadPayment
                .Select(x => x ?? new ApiUserCreditCard())
                .ToPropertyEx(this, s => s.DefaultCard);

            // LoadPayment runs after every Load, even when no e-voucher was selected.
            Load.Select(x => Unit.Default)
                .InvokeCommand(LoadPayment);

            ChangeCard = ReactiveCommand.CreateFromTask(ChangeCardExecute);

            Confirm = ReactiveCommand.CreateFromTask(ConfirmExecute);

            Verify = ReactiveCommand.CreateFromTask(VerifyExecute);

            Pay = ReactiveCommand.CreateFromTask(PayExecute, CanExecutePay());

            Load.Where(x => x != null)
                .Select(x => x.configuration.description)
                .ToPropertyEx(this, x => x.Description);

            // Verify only starts for a real selection, so no order is created when Load returns
            // null.
            Load.Where(x => x != null)
                .Select(x => Unit.Default)
                .InvokeCommand(Verify);

            Load.Where(x => x != null)
                .Select(FormatPrice)
                .ToPropertyEx(this, x => x.Price);

            // The null check covers DefaultCard's initial value before LoadPayment has produced
            // one.
            this.WhenAnyValue(x => x.DefaultCard)
                .Select(x => x == null ? "" : x.cardType)
                .ToPropertyEx(this, x => x.DefaultCardType);

            Load.IsExecuting.ToPropertyEx(this, x => x.Loading);
            Verify.IsExecuting.ToPropertyEx(this, x => x.Verifying);
            Confirm.IsExecuting.ToPropertyEx(this, x => x.Confirming);

            this.WhenAnyValue(x => x.Loading, x => x.Verifying, x => x.Confirming)
                .Select(x => x.Item1 || x.Item2 || x.Item3)
                .ToPropertyEx(this, x => x.IsBusy);

            // VerifyExecute returns no value, so each completion reads the order that
            // EvoucherService.New stored.
            Verify.Select(GetEvoucherNew)
                .ToPropertyEx(this, x => x.EvoucherNew);

            // With no order, OrderNumber is an empty string, which keeps Pay disabled.
            this.WhenAnyValue(x => x.EvoucherNew)
                .Select(x => x == null ? "" : x.evoucher.transactionRef)
                .ToPropertyEx(this, x => x.OrderNumber);

            CommandExceptionHandler(Load);
            CommandExceptionHandler(LoadPayment);
            // Load and LoadPayment are handed over in their own calls because their output types
            // differ from the Unit commands grouped here.
            CommandExceptionHandler(ChangeCard, Confirm, Verify, Pay);
        }

        /// <summary>
        /// Error dialog for a failed completion; its only button is labelled "Ok".
        /// </summary>
        private InteractionConfiguration WrongPurchase()
            => new InteractionConfiguration
            {
                InteractionType = InteractionType.Error,
                Cancel = "Ok",
                Message = "Something went wrong while paying.\n\nPlease, try again to complete the purchase."
            };

        /// <summary>
        /// The Unit argument is ignored; the value is whatever the service holds when Verify
        /// completes.
        /// </summary>
        private ApiEvoucherNew GetEvoucherNew(Unit x) => EvoucherService.EvoucherNew;

        private ApiEvoucher LoadExecute() => EvoucherService.Selected;

        private Task<ApiUserCreditCard> LoadPaymentExecute() => _paymentService.GetDefault();

        private Task ChangeCardExecute() => Navigator.Push<UserPaymentsEvoucherViewModel>(false);

        private Task VerifyExecute() => EvoucherService.New();

        /// <summary>
        /// The order is paid with the default e-voucher card on the card payment web page, which hands
        /// the result to the e-voucher service (IsEvoucher) before coming back here to Confirm.
        /// </summary>
        private async Task PayExecute() => await Navigator.Push(new JudoWebViewModel
        {
            Url = await Locator.Current.GetService<IJudoService>().CreateEvoucherPaymentUrl(),
            IsEvoucher = true
        });

        private async Task ConfirmExecute()
        {
            var succeededService = await EvoucherService.Complete();

            // The failed order is cleared before either outcome is shown, whether or not
            // completion succeeded.
            EvoucherService.ClearFailedOrder();

            if (succeededService)
            {
                await Navigator.OpenEvoucherOrderPaid();
            }
            else
            {
                // The dialog is awaited, so Confirm stays executing, and IsBusy stays true, until
                // the user dismisses it.
                await UserInteraction.Handle(WrongPurchase());
            }
        }

        /// <summary>
        /// The price is a float, so it is formatted as one.
        /// </summary>
        private string FormatPrice(ApiEvoucher x) => _currencyService.Format(x.configuration.price);

        [ObservableAsProperty]
        public ApiEvoucher Current { get; }

        [ObservableAsProperty]
        public ApiUserCreditCard DefaultCard { get; }

        [ObservableAsProperty]
        public bool Loading { get; }

        [ObservableAsProperty]
        public bool Verifying { get; }

        [ObservableAsProperty]
        public bool Confirming { get; }

        [ObservableAsProperty]
        public bool IsBusy { get; }

        [ObservableAsProperty]
        public string Description { get; }

        [ObservableAsProperty]
        public string Price { get; }

        [ObservableAsProperty]
        public string DefaultCardType { get; }

        [ObservableAsProperty]
        public ApiEvoucherNew EvoucherNew { get; }

        [ObservableAsProperty]
        public string OrderNumber { get; }

        #region Commands

        /// <summary>
        /// Load's ApiEvoucher output feeds Current, Description, Price, LoadPayment and Verify at
        /// once.
        /// </summary>
        public ReactiveCommand<Unit, ApiEvoucher> Load { get; }

        public ReactiveCommand<Unit, ApiUserCreditCard> LoadPayment { get; }

        public ReactiveCommand<Unit, Unit> ChangeCard { get; }

        public ReactiveCommand<Unit, Unit> Verify { get; }

        public ReactiveCommand<Unit, Unit> Pay { get; }

        public ReactiveCommand<Unit, Unit> Confirm { get; }

        #endregion
    }
}
