/*
 * Shows the loyalty tab, wiring taps on the user area, member card and location selector to
 * view-model commands, and passing the balance and location-selector view models to child views.
 */
using System.Reactive.Disposables;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabLoyalty : BaseView<TabLoyaltyViewModel>
    {
        public TabLoyalty()
        {
            InitializeComponent();

            // Each binding is handed to d, so it exists only while the page is active and is
            // disposed when the page deactivates.
            this.WhenActivated(
                d =>
                {
                    // The location selector (the pin and the chosen location) opens the location list.
                    d(this.BindCommand(ViewModel, vm => vm.GoToLocationSelector, v => v.LocationSelector));
                    d(this.BindCommand(ViewModel, vm => vm.GoToUser, v => v.UserTap));
                    d(this.BindCommand(ViewModel, vm => vm.GoToBarcode, v => v.MemberCardTap));
                    // The balance child view gets the balance as its BindingContext, so its own
                    // XAML bindings resolve against that object.
                    d(this.OneWayBind(ViewModel, vm => vm.UserBalance, v => v.UserBalance.BindingContext));
                    d(this.OneWayBind(ViewModel, vm => vm.LocationSelector, v => v.LocationSelector.ViewModel));
                });

            ViewModel = Locator.Current.GetService<TabLoyaltyViewModel>();
        }	

	}
}
