/*
 * Shows a re-login popup and, on activation, ties its controls to a UserReLoginViewModel.
 * Credentials bind both ways, buttons run view-model commands, and panel and loader visibility
 * follow view-model state. Each binding is handed to the activation disposable, so all are torn
 * down on deactivation.
 */
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views.Base;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;

namespace RENBEMEX.Views
{
    public partial class UserReLogin : BasePopUpView<UserReLoginViewModel>
    {
        public UserReLogin()
        {
            InitializeComponent();
            
            this.WhenActivated(d =>
            {
                // Each time Biometric becomes non-null it is invoked with no argument, so
                // biometric prompting starts without a tap.
                d(this.WhenAnyValue(v => v.ViewModel.Biometric)
                    .Where(x => x != null)
                    .Select(x => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.Biometric));

                // Email and Password are child controls whose own ViewModel carries the text, so
                // edits flow back to the view model.
                d(this.Bind(ViewModel, vm => vm.UserName, v => v.Email.ViewModel));
                d(this.Bind(ViewModel, vm => vm.Password, v => v.Password.ViewModel));

                d(this.BindCommand(ViewModel, vm => vm.Login, v => v.Login));
                d(this.BindCommand(ViewModel, vm => vm.Cancel, v => v.Cancel));
                
                
                d(this.OneWayBind(ViewModel, vm => vm.ShowFingerprint, v => v.AndroidTouching.IsVisible));
                d(this.OneWayBind(ViewModel, vm => vm.ShowLogin, v => v.LoginContainer.IsVisible));

                d(this.BindCommand(ViewModel, vm => vm.CancelBiometric, v => v.CancelAndroid));

                // The loader shows while any of the three executing flags is set.
                d(this.WhenAnyValue(v => v.ViewModel.LoginExecuting, v => v.ViewModel.BiometricExecuting, v => v.ViewModel.LoginBiometricExecuting,
                                (login, biometric, loginBiometric) => login || biometric || loginBiometric)
                    .BindTo(this, v => v.Loader.IsVisible));

                // Labels come from the view model's Strings lookup, one way only.
                d(this.OneWayBind(ViewModel, vm => vm.Strings["LoginView.Login"], v => v.Login.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["LoginView.UseBiometric"], v => v.UseBiometric.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["LoginView.CancelAndroid"], v => v.CancelAndroid.Text));
            });
        }

        /// <summary>
        /// Returning true swallows the hardware back press, leaving Cancel as the way out.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
