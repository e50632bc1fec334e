/*
 * Registers a payment card for the current user and then returns to the previous screen. Assigning
 * a non-null CardRegistered stamps the card with the user's id and runs Registered. Registered
 * sends the card to either the e-voucher or the regular payment service, depending on IsEvoucher.
 * Any non-empty Error raises a fixed warning alert.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel.Payments
{
    public class AddCardViewModel : BaseUserViewModel
    {
        private readonly IPaymentService _paymentService;
        private readonly IPaymentEvoucherService _paymentEvoucherService;
        [Reactive]public ApiUserCreditCard CardRegistered { get; set; }
        [Reactive]public string Error { get; set; }
        public bool IsEvoucher { get; set; }

        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> Registered { get; }

        public AddCardViewModel(IPaymentService paymentService = null, IPaymentEvoucherService paymentEvoucherService = null)
        {
            this._paymentService = paymentService ?? Locator.Current.GetService<IPaymentService>();
            this._paymentEvoucherService = paymentEvoucherService ?? Locator.Current.GetService<IPaymentEvoucherService>();

            // IsEvoucher is read when the command runs, not when it is created, so it must be set
            // before CardRegistered is assigned.
            Registered =ReactiveCommand.CreateFromTask(() =>
            {
                return IsEvoucher ? _paymentEvoucherService.Add(CardRegistered): _paymentService.Add(CardRegistered);
            });

            // The command's observable emits only when a run completes successfully, so navigation
            // back follows each added card and failures never reach this Do.
            Registered.Do(x=>
            {
                Navigator.Back();
            })
            .Subscribe();

            this.WhenAnyValue(x=>x.Error).Where(x=>!string.IsNullOrEmpty(x))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x=>
                {
                    var c = new InteractionConfiguration
                    {
                        InteractionType = InteractionType.Alert,
                        Title = Strings["Alert.WarningTitle"],
                        Cancel = Strings["Alert.OkText"],
                        Message = Strings["Alert.RegisterCardFailedMessage"]
                    };

                    UserInteraction.SafeHandle(c)
                                    .Do(r=>
                                    {
                                        // Clearing Error lets a later identical message count as a
                                        // change and raise the alert again; the Where above
                                        // ignores this empty value.
                                        Error = "";
                                    })
                                    .Subscribe();
                })
                .Subscribe();
            
            this.WhenAnyValue(x=>x.CardRegistered).Where(x=> x!= null)
                .Do(x=>
                {
                    // This runs before InvokeCommand, so the card object passed to Add already
                    // carries the user's id.
                    x.userId = UserService.UserId;
                })
                .Select(x=> Unit.Default)
                .InvokeCommand(Registered);
            
            this.CommandExceptionHandler(Registered);
        }
    }
}
