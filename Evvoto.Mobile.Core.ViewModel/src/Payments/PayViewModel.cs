/*
 * Connects a payment step to the rest of the app. A non-null Result is handed to either the
 * e-voucher service or the basket service, and a non-empty Error is shown as an alert with a
 * single OK button. Both subscriptions are made in the constructor and released through
 * Disposables.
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
    public class PayViewModel : BaseUserViewModel
    {
        [Reactive]
        public ApiOrderPayResult Result { get; set; }

        [Reactive]
        public string Error { get; set; }

        /// <summary>
        /// This property is not reactive and is read only when Result changes, so it must be set
        /// before Result is assigned for the result to reach the right service.
        /// </summary>
        public bool IsEvoucher { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PayViewModel"/> class.
        /// </summary>
        public PayViewModel()
            : base()
        {
            this.WhenAnyValue(x => x.Result)
                .Where(x => x != null)
                .Do(x =>
                {
                    if (IsEvoucher)
                        Locator.Current.GetService<IEvoucherService>().SetPayResult(x);
                    else
                        Locator.Current.GetService<IBasketService>().SetPayResult(x);
                })
                .Subscribe()
                .DisposeWith(Disposables);

            // Alerts are raised on the main thread scheduler, and the initial null or empty value
            // is skipped by the filter.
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
