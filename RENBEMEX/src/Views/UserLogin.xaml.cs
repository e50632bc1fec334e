/*
 * Wires the login screen to a UserLoginViewModel. The constructor builds the controls, then
 * registers OnActivated, which sets up every binding each time the view activates. Each
 * subscription is handed to d so that it is disposed when the view deactivates. The fields,
 * commands, visibility flags and label texts all come from the view model, and a biometric login
 * is started as soon as the view model provides a Biometric command.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;

namespace RENBEMEX.Views
{
    public partial class UserLogin : BaseView<UserLoginViewModel>
    {
        public UserLogin()
        {
            InitializeComponent();
            this.WhenActivated(OnActivated);
        }

        private void OnActivated(Action<IDisposable> d)
        {
            // Emits whenever ViewModel or its Biometric command changes. Null values are skipped,
            // so each non-null command is invoked once without user input.
            d(this.WhenAnyValue(v => v.ViewModel.Biometric)
                .Where(x => x != null)
                .Select(x => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel.Biometric));

            // Two-way binds into the nested view models of the Email and Password controls, not
            // into their own text.
            d(this.Bind(ViewModel, vm => vm.UserName, v => v.Email.ViewModel));
            d(this.Bind(ViewModel, vm => vm.Password, v => v.Password.ViewModel));

            d(this.BindCommand(ViewModel, vm => vm.SignUp, v => v.TapSignUp));
            d(this.BindCommand(ViewModel, vm => vm.ForgotPassword, v => v.TapForgotPassword));
            // Login is bound to both the password control and the Login button, so either one can
            // start it.
            d(this.BindCommand(ViewModel, vm => vm.Login, v => v.Password));
            d(this.BindCommand(ViewModel, vm => vm.Login, v => v.Login));

            // The loader shows while any of the four requests runs.
            d(this.OneWayBind(ViewModel, vm => vm.ShowFingerprint, v => v.AndroidTouching.IsVisible));
            d(this.BindCommand(ViewModel, vm => vm.CancelBiometric, v => v.CancelAndroid));
            d(this.OneWayBind(ViewModel, vm => vm.ShowFingerprintButton, v => v.FingerprintButton.IsVisible));
            d(this.BindCommand(ViewModel, vm => vm.Biometric, v => v.TapLoginBiometric));
            // The four flags are ORed together. For example, if only LoginExecuting is true the
            // loader is shown, and if all four are false it is hidden.
            d(this.WhenAnyValue(v => v.ViewModel.RequestActivationCodeExecuting, v => v.ViewModel.LoginExecuting, v => v.ViewModel.BiometricExecuting, v => v.ViewModel.LoginBiometricExecuting,
                            (requesting, login, biometric, loginBiometric) => requesting || login || biometric || loginBiometric)
                .BindTo(this, v => v.Loader.IsVisible));

            // Each label reads its text from the view model's Strings by key.
            d(this.OneWayBind(ViewModel, vm => vm.Strings["LoginView.SignUp"], v => v.SignUp.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["LoginView.Forgot"], v => v.Forgot.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["LoginView.Login"], v => v.Login.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["LoginView.UseBiometric"], v => v.UseBiometric.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["LoginView.CancelAndroid"], v => v.CancelAndroid.Text));
        }
    }
}
