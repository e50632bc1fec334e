/*
 * Wires the forgot-password page to its view model whenever the page is activated: email two-way,
 * back and send commands, loader visibility and localized texts.
 */
using System.Reactive.Disposables;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;

namespace RENBEMEX.Views
{
    public partial class UserForgotPassword : BaseView<UserForgotPasswordViewModel>
    {
        public UserForgotPassword()
        {
            InitializeComponent();
            
            // Each binding is passed to d, so it is disposed when the page deactivates and is
            // recreated on the next activation.
            this.WhenActivated(d =>
            {
                d(this.BindCommand(ViewModel, vm => vm.Back, v => v.TapBack));
            
                d(this.Bind(ViewModel, vm => vm.Email, v => v.Email.ViewModel));
                // Both the Email control and the Send button invoke the same Send command.
                d(this.BindCommand(ViewModel, vm => vm.Send, v => v.Email));
                d(this.BindCommand(ViewModel, vm => vm.Send, v => v.Send));
                
                d(this.OneWayBind(ViewModel, vm => vm.Sending, v => v.Loader.IsVisible));
                // Texts are looked up by key in the view model's Strings.
                d(this.OneWayBind(ViewModel, vm => vm.Strings["UserForgot.Title"], v => v.PageTitle.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["UserForgot.Instructions"], v => v.Instructions.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["UserForgot.Send"], v => v.Send.Text));
            });
        }
    }
}
