/*
 * Binds a password-change page to its view model: the three password fields get their own view
 * models, back and change actions run commands, and a loader and localized texts follow view-model
 * state.
 */
using System;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;

namespace RENBEMEX.Views
{
    public partial class UserChangePassword : BaseView<UserChangePasswordViewModel>
    {
        public UserChangePassword()
        {
            InitializeComponent();
            // Bindings are created on each activation, and every disposable handed to d is
            // released on deactivation.
            this.WhenActivated(SetUpBindings);
        }

        void SetUpBindings(Action<IDisposable> d)
        {
            d(this.BindCommand(ViewModel, vm => vm.Back, v => v.TapBack));
            d(this.OneWayBind(ViewModel, vm => vm.OldPassword, v => v.OldPassword.ViewModel));
            d(this.OneWayBind(ViewModel, vm => vm.NewPassword, v => v.NewPassword.ViewModel));
            d(this.OneWayBind(ViewModel, vm => vm.ConfirmPassword, v => v.ConfirmPassword.ViewModel));
            // The confirm-password control runs ChangePassword too, so the command can start from
            // that field as well as from the button.
            d(this.BindCommand(ViewModel, vm => vm.ChangePassword, v => v.ConfirmPassword));
            d(this.BindCommand(ViewModel, vm => vm.ChangePassword, v => v.ChangePassword));
            // The loader is shown only while ChangingPassword is true.
            d(this.OneWayBind(ViewModel, vm => vm.ChangingPassword, v => v.Loader.IsVisible));
            d(this.OneWayBind(ViewModel, vm => vm.Strings[ "UserChangePassword.Title" ], v => v.PageTitle.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings[ "UserChangePassword.Change" ], v => v.ChangePassword.Text));
        }
    }
}
