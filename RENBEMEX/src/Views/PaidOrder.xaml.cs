/*
 * Shows a payment confirmation screen by binding the view model's paid amount, its close and
 * my-order commands, a loader and localized labels to XAML controls, and runs the view model's
 * Load command once that command is available.
 */
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using I18NPortable;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaidOrder : BaseView<PaidOrderViewModel>
    {
        public PaidOrder()
        {
            InitializeComponent();
            // Each binding is passed to d, so it is disposed when the view deactivates and set up
            // again on the next activation.
            this.WhenActivated(d =>
            {
                // Null Load values are filtered out, so the command fires only once ViewModel and
                // its Load are both set, receiving Unit as its parameter.
                d(this.WhenAnyValue(v => v.ViewModel.Load).Where(x => x != null).Select(x => Unit.Default).InvokeCommand(this, v => v.ViewModel.Load));

                d(this.BindCommand(this.ViewModel, vm => vm.Close, v => v.TapClose));
                d(this.OneWayBind(this.ViewModel, vm => vm.Amount, v => v.Amount.Text));
                d(this.BindCommand(this.ViewModel, vm => vm.MyOrder, v => v.MyOrder));
                d(this.OneWayBind(this.ViewModel, vm => vm.NavigatingToMyOrder, v => v.Loader.IsVisible));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["PaidOrder.ThankYou"], v => v.ThankYou.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["PaidOrder.PaymentProcessed"], v => v.PaymentProcessed.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["PaidOrder.TotalPaid"], v => v.TotalPaid.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["PaidOrder.MyOrder"], v => v.MyOrder.Text));
            });
        }
    }
}
