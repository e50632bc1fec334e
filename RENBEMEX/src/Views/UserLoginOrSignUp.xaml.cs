/*
 * Connects a login-or-sign-up page to its view model: the texts of two buttons and a label come
 * from the view model's Strings lookup by key, and those buttons run its SignUp and LogIn
 * commands.
 */
using System.Reactive.Disposables;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserLoginOrSignUp
    {
        public UserLoginOrSignUp()
        {
            // Must run first so the SignUp, OrText and Login controls exist before binding.
            InitializeComponent();

            // Adding each binding to d ends it when the page deactivates, and reactivation binds
            // again.
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.Strings["LoginOrSignUpView.SignUp"], v => v.SignUp.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Strings["LoginOrSignUpView.Or"], v => v.OrText.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Strings["LoginOrSignUpView.LogIn"], v => v.Login.Text).DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.SignUp, v => v.SignUp).DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.LogIn, v => v.Login).DisposeWith(d);
            });
        }
    }
}
