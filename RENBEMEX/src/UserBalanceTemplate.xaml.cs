/*
 * Shows a user's point balance and its converted value, binding view model values and localized
 * captions one way into the XAML labels while the view is active.
 */
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserBalanceTemplate : ReactiveContentView<UserBalanceViewModel>
    {
        public UserBalanceTemplate()
        {
            InitializeComponent();

            // Bindings are created on each activation and registered with disposables, so
            // ReactiveUI removes them on deactivation instead of leaving them attached to the view
            // model.
            this.WhenActivated(disposables =>
            {
                disposables(this.OneWayBind(ViewModel, vm => vm.Points, v => v.Points.Text));
                disposables(this.OneWayBind(ViewModel, vm => vm.PointsConverted, v => v.PointsConverted.Text));

                //localization
                disposables(this.OneWayBind(ViewModel, vm => vm.Strings["UserBalance.YourPoints"], v => v.Title.Text));
                disposables(this.OneWayBind(ViewModel, vm => vm.Strings["UserBalance.Points"], v => v.PointsLabel.Text));
            });
        }
    }
}
