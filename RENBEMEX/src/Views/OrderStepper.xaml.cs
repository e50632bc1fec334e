/*
 * Wires the order-stepping page's back and selection taps, back icon, cancel button, loader and
 * localized texts to its view model while the page is active.
 */
using System.Reactive;
using Evvoto.Mobile.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using ReactiveUI.XamForms;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderStepper : BaseView<OrderStepperViewModel>
    {
        public OrderStepper()
        {
            InitializeComponent();

            // Each binding is passed to d so it is disposed when the view deactivates and is made
            // again on the next activation.
            this.WhenActivated(d =>
            {
                d(this.BindCommand(this.ViewModel, vm => vm.BeforeStep, v => v.TapBack));
                // The back icon shows only while Step differs from default(OrderStep), so on the
                // default step no back tap is offered.
                d(this.OneWayBind(this.ViewModel, vm => vm.Step, v => v.BackIcon.IsVisible, x => x != default(OrderStep)));
                d(this.BindCommand(this.ViewModel, vm => vm.SelectStep, v => v.TapSelection));

                d(this.BindCommand(this.ViewModel, vm => vm.Cancel, v => v.Cancel));
                d(this.OneWayBind(this.ViewModel, vm => vm.Loading, v => v.Loader.IsVisible));

                d(this.OneWayBind(this.ViewModel, vm => vm.Strings["OurMenu.OurMenuTitle"], v => v.PageTitle.Text));
                d(this.OneWayBind(this.ViewModel, vm => vm.Strings["Home.TabOne"], v => v.Cancel.Text));
                });
        }
    }
}
