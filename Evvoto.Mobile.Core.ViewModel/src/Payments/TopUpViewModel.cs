/*
 * Follows the same pattern as the payment view model, but for account top-ups. A non-null Result
 * is passed to the top-up service, and a non-empty Error message is shown as an OK alert on the
 * main thread.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel.Payments
{
    public class TopUpViewModel : BaseUserViewModel
    {
        [Reactive]
        public ApiOrderPayResult Result { get; set; }

        [Reactive]
        public string Error { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TopUpViewModel"/> class.
        /// </summary>
        public TopUpViewModel()
            : base()
        {
            this.WhenAnyValue(x => x.Result)
                .Where(x => x != null)
                .Do(x =>
                {
                    // The service receives the result and then null, in that order; swapping the
                    // two calls would leave the result, rather than null, as the last value
                    // passed.
                    var topUpService = Locator.Current.GetService<IUserTopUpService>();
                    topUpService.SetResult(x);
                    topUpService.SetResult(null);
                })
                .Subscribe();

            // Assigning Error the message it already holds raises no change, so the same message
            // is not shown twice in a row.
            this.WhenAnyValue(x => x.Error)
                .Where(x => !string.IsNullOrEmpty(x))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(async x =>
                {
                    var ic = new InteractionConfiguration
                    {
                        InteractionType = InteractionType.Ok,
                        Cancel = Strings["Alert.OkText"],
                        Message = x
                    };

                    await UserInteraction.SafeHandle(ic);
                })
                .Subscribe()
                .DisposeWith(Disposables);
        }
    }
}
