/*
 * Wires a page to its view model each time it activates. It runs the Load command as soon as one
 * is available, binds the Back and Refresh buttons to commands, and takes button and hint text
 * from the Strings lookup. It also toggles the loader and error views and fades the swipe hint
 * out.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Evvoto.Mobile.Core.XamarinForms.Views;

namespace RENBEMEX.Views
{
    public partial class LoyaltyUserBarcode : BaseView<LoyaltyUserBarcodeViewModel>
    {
        public LoyaltyUserBarcode()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // The command is invoked once for each non-null value it takes, so Load runs at
                // activation and again if the view model swaps in a new Load command.
                this.WhenAnyValue(v => v.ViewModel.Load)
                    .Where(x => x != null)
                    .Select(x => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.Load);
                
                d(this.BindCommand(ViewModel, vm => vm.Back, v => v.Back));
                d(this.BindCommand(ViewModel, vm => vm.Load, v => v.Refresh));

                d(this.OneWayBind(ViewModel, vm => vm.Strings["LoyaltyUserBarcode.Swipe"], v => v.Swipe.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["LoyaltyUserBarcode.Done"], v => v.Back.Text));
                
                d(this.OneWayBind(ViewModel, vm => vm.Loading, v => v.Loader.IsVisible));
                d(this.OneWayBind(ViewModel, vm => vm.ShowError, v => v.ErrorMessage.IsVisible));

                // Observable.Start runs the empty action off the UI thread, and ObserveOn moves
                // back to the main thread so that FadeTo can animate SwipeContainer to fully
                // transparent over 3500 ms.
                d(Observable
                    .Start(() => { })
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Do(x => {SwipeContainer.FadeTo(0, 3500);})
                    .Subscribe());
            });
        }

        private void HideTip(Unit x)
        {
            SwipeContainer.FadeTo(0, 3500);
        }
    }
}
