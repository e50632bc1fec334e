/*
 * Code-behind for a page that lists transactions for a chosen period of one month, three months or
 * one year. On activation it runs the view model's Load command, binds the list, the loader's
 * visibility and the localized labels, and wires three tap handlers to ChangeTimePeriod, each with
 * its own fixed period. A sliding indicator follows SelectedPeriod. Bindings passed to d are
 * disposed when the page deactivates.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using I18NPortable;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    public partial class TransactionHistory : BaseView<TransactionHistoryViewModel>
    {
        public TransactionHistory()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Null Load values are filtered out, so the command runs each time Load becomes
                // non-null, on the task pool rather than the UI thread.
                this.WhenAnyValue(v => v.ViewModel.Load)
                    .Where(x => x != null).Select(x => Unit.Default)
                    .ObserveOn(RxApp.TaskpoolScheduler)
                    .InvokeCommand(this, v => v.ViewModel.Load);

                d(this.OneWayBind(ViewModel, vm => vm.Transactions, v => v.Transactions.ItemsSource));

                // Observable.Return supplies a constant parameter, so a tap always sends the same
                // period to the shared command.
                d(this.BindCommand(ViewModel, vm => vm.ChangeTimePeriod, v => v.TapOneMonth, Observable.Return(PromotionTimePeriod.OneMonth)));
                d(this.BindCommand(ViewModel, vm => vm.ChangeTimePeriod, v => v.TapThreeMonth, Observable.Return(PromotionTimePeriod.ThreeMonths)));
                d(this.BindCommand(ViewModel, vm => vm.ChangeTimePeriod, v => v.TapOneYear, Observable.Return(PromotionTimePeriod.OneYear)));
                d(this.OneWayBind(ViewModel, vm => vm.Loading, v => v.Loader.IsVisible));

                // The indicator's x offset is the period's position times its own width: OneMonth
                // 0, ThreeMonths Width, OneYear 2 × Width, animated over 250 ms. It switches to
                // the main thread because the animation touches the UI. Any other value leaves it
                // in place.
                d(this.WhenAnyValue(v => v.ViewModel.SelectedPeriod)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Do(period =>
                    {
                        switch (period)
                        {
                            case PromotionTimePeriod.OneMonth:
                                Indicator.TranslateTo(0, 0, 250, Easing.CubicInOut);
                                break;
                            case PromotionTimePeriod.ThreeMonths:
                                Indicator.TranslateTo(Indicator.Width, 0, 250, Easing.CubicInOut);
                                break;
                            case PromotionTimePeriod.OneYear:
                                Indicator.TranslateTo(Indicator.Width * 2, 0, 250, Easing.CubicInOut);
                                break;
                        }
                    })
                    .Subscribe());

                // Each label is looked up in Strings by its resource key.
                d(this.OneWayBind(ViewModel, vm => vm.Strings["TransactionHistory.Title"], v => v.PageTitle.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["TransactionHistory.OneMonth"], v => v.OneMonth.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["TransactionHistory.ThreeMonths"], v => v.ThreeMonths.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["TransactionHistory.OneYear"], v => v.OneYear.Text));
            });
        }

        /// <summary>
        /// Uses the same offsets as the SelectedPeriod subscription, and starts the animation
        /// without awaiting it.
        /// </summary>
        private void ChangePeriod(PromotionTimePeriod period)
        {
            switch (period)
            {
                case PromotionTimePeriod.OneMonth:
                    Indicator.TranslateTo(0, 0, 250, Easing.CubicInOut);
                    break;
                case PromotionTimePeriod.ThreeMonths:
                    Indicator.TranslateTo(Indicator.Width, 0, 250, Easing.CubicInOut);
                    break;
                case PromotionTimePeriod.OneYear:
                    Indicator.TranslateTo(Indicator.Width * 2, 0, 250, Easing.CubicInOut);
                    break;
            }
        }
    }
}
