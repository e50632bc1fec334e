/*
 * Binds the user details page to its view model with ReactiveUI once the view is activated.
 * Commands, visibility, text and child field view models flow one way from the view model into the
 * view, and the Load command runs when it becomes available.
 */
using Xamarin.Forms.Xaml;

using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.JudoPay;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core;
using System.Reactive.Linq;
using ReactiveUI;
using Evvoto.Mobile.Core.XamarinForms.Views;

namespace RENBEMEX.Views
{
    public partial class UserDetails : BaseView<UserDetailsViewModel>
    {
        public UserDetails()
        {
            InitializeComponent();
            // The disposables passed to d are disposed when the view deactivates, so the bindings
            // are rebuilt on each activation.
            this.WhenActivated(SetupBindings);
        }

        private void SetupBindings(System.Action<System.IDisposable> d)
        {
            // Waits for a non-null Load command, then maps it to Unit and invokes Load, so the
            // data loads even if the ViewModel is assigned after construction.
            this.WhenAnyValue(x => x.ViewModel.Load)
                .Where(x => x != null)
                .Select(x => System.Reactive.Unit.Default).InvokeCommand(this, v => v.ViewModel.Load);

            d(this.BindCommand(ViewModel, vm => vm.Back, v => v.TapBack));
            d(this.BindCommand(ViewModel, vm => vm.Done, v => v.TapDone));
            d(this.OneWayBind(ViewModel, vm => vm.DoneVisible, v => v.Done.IsVisible));
            d(this.OneWayBind(ViewModel, vm => vm.Initials, v => v.Initials.Text));

            // Each field control receives its own child view model rather than a plain string.
            d(this.OneWayBind(ViewModel, vm => vm.FirstName, v => v.FirstName.ViewModel));
            d(this.OneWayBind(ViewModel, vm => vm.LastName, v => v.LastName.ViewModel));
            d(this.OneWayBind(ViewModel, vm => vm.Email, v => v.Email.ViewModel));
            d(this.OneWayBind(ViewModel, vm => vm.DateOfBirth, v => v.DateOfBirth.ViewModel));

            d(this.BindCommand(ViewModel, vm => vm.ChangePassword, v => v.TapChangePassword));

            // The loader shows while Loading or UpdatingUser is set.
            d(this.WhenAnyValue(v => v.ViewModel.Loading, v => v.ViewModel.UpdatingUser, (loading, updating) => loading || updating)
                .BindTo(this, v => v.Loader.IsVisible));

            // Label texts come from the view model's Strings lookup by key.
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserDetails.Title"], v => v.PageTitle.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserDetails.Edit"], v => v.Edit.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserDetails.Done"], v => v.Done.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserDetails.ChangePassword"], v => v.ChangePassword.Text));
        }
    }
}
