/*
 * Wires the CheckoutCollection page's controls to its view model through ReactiveUI bindings.
 * BindControls passes every subscription it creates to the d callback, so the caller decides when
 * they are all disposed. Values flow one way from the view model into labels, visibility flags and
 * button text, while taps and buttons run view-model commands. Captions are read from the view
 * model's Strings by key.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Xamarin.Forms;
using Evvoto.Mobile.Core.XamarinForms.Views;
using Evvoto.Mobile.Core.ViewModel;
using I18NPortable;

namespace RENBEMEX.Views
{
    /// <summary>
    /// The view for the CheckoutCollection page.
    /// </summary>
    public partial class CheckoutCollection : BaseView<CheckoutCollectionViewModel>
    {
        /// <summary>
        /// Nothing is stored in the view; d receives each subscription, and the bindings last until
        /// the caller disposes them.
        /// </summary>
        void BindControls(Action<IDisposable> d)
        {
            // Runs Load with Unit.Default each time the observed Load becomes a non-null command,
            // such as after the view model is set; null values are filtered out before invocation.
            d(this.WhenAnyValue(v => v.ViewModel.Load)
                .Where(x => x != null)
                .Select(x => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel.Load));
            d(this.BindCommand(ViewModel, vm => vm.Back, v => v.TapBack));

            d(this.OneWayBind(ViewModel, vm => vm.Today, v => v.Today.Text));

            // Shows the slot as 24-hour hours and minutes, so a slot at 2:05 PM displays 14:05.
            d(this.OneWayBind(ViewModel, vm => vm.SelectedSlot, v => v.SelectedTime.Text,
                            t => t.ToString("HH:mm")));
            d(this.OneWayBind(ViewModel, vm => vm.SiteName, v => v.SiteName.Text));
            d(this.OneWayBind(ViewModel, vm => vm.OrderingTime, v => v.OrderingTime.Text));
            d(this.BindCommand(ViewModel, vm => vm.ChangeCard, v => v.TapChange));

            d(this.OneWayBind(ViewModel, vm => vm.CanPayWithPoints, v => v.PayWithPoints.IsVisible));
            d(this.OneWayBind(ViewModel, vm => vm.PayWithPointsText, v => v.PayWithPoints.Text));

            d(this.BindCommand(ViewModel, vm => vm.PayWithDefault, v => v.PayWithDefault));
            d(this.BindCommand(ViewModel, vm => vm.PayWithPoints, v => v.PayWithPoints));
            d(this.BindCommand(ViewModel, vm => vm.OtherMethod, v => v.OtherMethod));

            d(this.OneWayBind(ViewModel, vm => vm.Points, v => v.Points.Text));
            d(this.OneWayBind(ViewModel, vm => vm.TotalPrice, v => v.TotalPrice.Text));

            // The default-card button is visible only when UserCreditCard is not null, and its
            // text comes from that same card value.
            d(this.OneWayBind(ViewModel, vm => vm.UserCreditCard, v => v.PayWithDefault.IsVisible,
                            x => x != null));
            d(this.OneWayBind(ViewModel, vm => vm.UserCreditCard, v => v.PayWithDefault.Text));

            d(this.OneWayBind(ViewModel, vm => vm.Finding, v => v.FirstSlotFinder.IsVisible));
            d(this.OneWayBind(ViewModel, vm => vm.ChangingCard, v => v.SlotSelector.IsVisible));
            d(this.BindCommand(ViewModel, vm => vm.CloseSelector, v => v.TapCloseSelector));
            // The loader shows while any of Paying, Confirming or Checking is true; for example,
            // Paying false, Confirming true and Checking false still show it.
            d(this.WhenAnyValue(v => v.ViewModel.Paying, v => v.ViewModel.Confirming, v => v.ViewModel.Checking,
                            (paying, confirming, checking) => paying || confirming || checking)
                .BindTo(this, v => v.Loader.IsVisible));

            // Each caption is looked up in Strings by its key through a one-way binding, so it
            // follows the current view model's strings.
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Collection.Title"], v => v.PageTitle.Text));

            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Collection.FoodInfo"], v => v.FoodInfo.Text));

            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Collection.ChangeTime"], v => v.ChangeTime.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Collection.OrderSummary"], v => v.OrderSummary.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Collection.PointsCollected"], v => v.PointsCollected.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Collection.Total"], v => v.Total.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Collection.PaymentMethod"], v => v.PaymentMethod.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Collection.OtherMethod"], v => v.OtherMethod.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["Checkout.Collection.CheckingSlots"], v => v.CheckingSlots.Text));
        }
    }
}
