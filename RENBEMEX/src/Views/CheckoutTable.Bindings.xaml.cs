/*
 * Binds the checkout-by-table page's labels, visibility flags and buttons to its view model's
 * properties and commands, and runs the view model's Load command once it exists. Every
 * subscription is handed to the callback d, so the caller decides when the bindings are disposed.
 * The loader shows while paying or confirming, and an empty table number marks the table entry as
 * in error.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.XamForms;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;

namespace RENBEMEX.Views
{
    public partial class CheckoutTable : BaseView<Evvoto.Mobile.Core.ViewModel.CheckoutTableViewModel>
    {
        void SetupBindings(Action<IDisposable> d)
        {
            // Whenever ViewModel.Load resolves to a non-null command, it is invoked with
            // Unit.Default. This includes when the view model is first assigned.
            d(this
                .WhenAnyValue(v => v.ViewModel.Load)
                .Where(x => x != null)
                .Select(x => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel.Load));

            d(this.BindCommand(ViewModel, vm => vm.Back, v => v.TapBack));

            d(this.OneWayBind(ViewModel, vm => vm.Today, v => v.Today.Text));
            // The converter passes the table number text to the "Checkout.Table.TableNumber"
            // translation, so the label is a localised phrase rather than the raw number.
            d(this.OneWayBind(ViewModel, vm => vm.TableNumber.Text, v => v.TableNumberText.Text, t => "Checkout.Table.TableNumber".Translate(t)));
            d(this.OneWayBind(ViewModel, vm => vm.SiteName, v => v.SiteName.Text));
            d(this.OneWayBind(ViewModel, vm => vm.OrderingTime, v => v.OrderingTime.Text));
            d(this.BindCommand(ViewModel, vm => vm.ChangeTable, v => v.TapChangeTable));

            d(this.OneWayBind(ViewModel, vm => vm.CanPayWithPoints, v => v.PayWithPoints.IsVisible));
            d(this.OneWayBind(ViewModel, vm => vm.PayWithPointsText, v => v.PayWithPoints.Text));
            d(this.BindCommand(ViewModel, vm => vm.PayWithDefault, v => v.PayWithDefault));
            d(this.BindCommand(ViewModel, vm => vm.PayWithPoints, v => v.PayWithPoints));
            d(this.BindCommand(ViewModel, vm => vm.OtherMethod, v => v.OtherMethod));

            d(this.OneWayBind(ViewModel, vm => vm.ShowTableNumber, v => v.TableContainer.IsVisible));
            d(this.Bind(ViewModel, vm => vm.TableNumber, v => v.TableNumber.ViewModel));
            d(this.BindCommand(ViewModel, vm => vm.SetTableNumber, v => v.SetTableNumber));

            d(this.OneWayBind(ViewModel, vm => vm.Points, v => v.Points.Text));
            d(this.OneWayBind(ViewModel, vm => vm.TotalPrice, v => v.TotalPrice.Text));
            // A null UserCreditCard hides the default-payment button. The next binding supplies
            // its text from the same value.
            d(this.OneWayBind(ViewModel, vm => vm.UserCreditCard, v => v.PayWithDefault.IsVisible, x => x != null));
            d(this.OneWayBind(ViewModel, vm => vm.UserCreditCard, v => v.PayWithDefault.Text));

            // For example, paying true and confirming false gives true, so the loader is visible.
            // It hides only when both are false.
            d(this.WhenAnyValue(v => v.ViewModel.Paying, v => v.ViewModel.Confirming, (paying, confirming) => paying || confirming)
                .BindTo(this, v => v.Loader.IsVisible));

            // TableNumber.Text is read once each time a non-null view model is assigned. Later
            // edits to the text don't re-run this check. A null or empty value sets the entry's
            // state to Error, and the change is marshalled to the main thread because it touches a
            // control.
            d(this
                .WhenAnyValue(v => v.ViewModel)
                .Where(x => x != null)
                .Select(x => x.TableNumber.Text)
                .Where(string.IsNullOrEmpty)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => TableNumber.State = Evvoto.Mobile.Core.EntryState.Error)
                .Subscribe());

            // The remaining labels are filled from the view model's Strings lookup, keyed by
            // "Checkout.Table.*" names.
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Table.Title"], v => v.PageTitle.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Table.FoodInfo"], v => v.FoodInfo.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Table.ChangeTable"], v => v.Change.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Table.OrderSummary"], v => v.OrderSummary.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Table.PointsCollected"], v => v.PointsCollected.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Table.Total"], v => v.Total.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Table.PaymentMethod"], v => v.PaymentMethod.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Table.OtherMethod"], v => v.OtherMethod.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Table.TableNumberTitle"], v => v.TableNumberTitle.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Table.SetTableNumber"], v => v.SetTableNumber.Text));
        }
    }
}
