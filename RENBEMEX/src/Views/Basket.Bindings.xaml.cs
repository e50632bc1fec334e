/*
 * Connects the basket page to its view model through ReactiveUI. When the page activates, it runs
 * the view model's Load command and binds commands, text, loader visibility and localized labels.
 * It also shows or hides the order-notes placeholder as the notes field gains or loses focus. Most
 * subscriptions are passed to the activation disposer, so they end when the page deactivates.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using I18NPortable;
using ReactiveUI;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    public partial class Basket : BaseView<BasketViewModel>
    {
        public Basket()
        {
            InitializeComponent();
            // The rows are basket lines (the XAML's BasketProductTemplate holds a copy of the page).
            BindableLayout.SetItemTemplate(Products, CreateBasketItemTemplate());
            // WhenActivated calls SetupBindings on each activation and disposes whatever is handed
            // to d on deactivation.
            this.WhenActivated(SetupBindings);
        }
        
        private void SetupBindings(Action<IDisposable> d)
        {
            // WhenAnyValue emits the current Load command and any later replacement. Nulls are
            // filtered out, so InvokeCommand executes each non-null command instance with Unit.
            this.WhenAnyValue(v => v.ViewModel.Load).Where(x => x!=null).Select(x=> Unit.Default).InvokeCommand(this, v => v.ViewModel.Load);
        	d.Invoke( this.BindCommand(ViewModel, vm => vm.Back, v => v.TapBack) );
            d.Invoke( this.Bind(ViewModel, vm => vm.SpecialInstructions, v => v.SpecialInstructions.Text) );
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.Points, v => v.Points.Text) );
            // Both loaders follow GettingPoints, so the points and savings spinners appear and
            // disappear together.
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.GettingPoints, v => v.PointsLoader.IsVisible) );
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.YouSaved, v => v.YouSaved.Text) );
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.GettingPoints, v => v.SaveLoader.IsVisible) );
            // The checkout control's label shows the Delivery value, and tapping it runs
            // DeliveryCheckout.
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.Delivery, v => v.StartOrdering.Text) );
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.Amount, v => v.Amount.Text) ); 
            d.Invoke( this.BindCommand(ViewModel, vm => vm.DeliveryCheckout, v => v.StartOrdering) );
            // Each label is read from the Strings lookup by key.
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.Strings["Basket.PageTitle"], v => v.PageTitle.Text) );
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.Strings["Basket.OrderSummary"], v => v.OrderSummary.Text) );
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.Strings["Basket.OrderNotes"], v => v.OrderNotes.Text) );
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.Strings["Basket.PointsCollected"], v => v.PointsCollected.Text) );
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.Strings["Basket.YouSaved"], v => v.YouSavedTitle.Text) );
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.Strings["Basket.Total"], v => v.Total.Text) );
            d.Invoke( this.OneWayBind(ViewModel, vm => vm.Strings["Basket.NotesPlaceholder"], v => v.OrderNotesPlaceHolder.Text) );
            // ObserveOn makes the placeholder change happen on the UI thread, and focus always
            // hides the placeholder.
            d.Invoke( Observable.FromEventPattern<FocusEventArgs>(e => SpecialInstructions.Focused += e, e => SpecialInstructions.Focused -= e)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => OrderNotesPlaceHolder.IsVisible = false)
                .Subscribe()
            );
            // On unfocus the placeholder comes back only when the notes text is null or empty, for
            // example after the field has been cleared.
            d.Invoke( Observable.FromEventPattern<FocusEventArgs>(e => SpecialInstructions.Unfocused += e, e => SpecialInstructions.Unfocused -= e)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => OrderNotesPlaceHolder.IsVisible = string.IsNullOrEmpty(SpecialInstructions.Text))
                .Subscribe()
            );            
        }
    }
}
