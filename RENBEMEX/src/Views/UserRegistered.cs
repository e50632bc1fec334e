/*
 * Shows a post-registration screen whose texts come from the view model's Strings lookup and whose
 * LogIng control runs the view model's LogIn command.
 */
using System.Reactive.Disposables;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    public partial class UserRegistered : BaseView<UserRegisteredViewModel>
    {
        public UserRegistered ()
        {
            InitializeComponent ();

            // Each binding is passed to d, so ReactiveUI disposes it when the view deactivates and
            // creates it again on the next activation.
            this.WhenActivated (d =>
            {
                // LogIng both runs this command and shows the LogIn text bound below.
                d (this.BindCommand (ViewModel, vm => vm.LogIn, v => v.LogIng));
                // Each text is read from Strings by its key, and the one-way binding never writes
                // view changes back.
                d (this.OneWayBind (ViewModel, vm => vm.Strings["UserRegistered.ThankYou"], v => v.ThankYou.Text));
                d (this.OneWayBind (ViewModel, vm => vm.Strings["UserRegistered.EmailConfirmation"], v => v.EmailConfirmation.Text));
                d (this.OneWayBind (ViewModel, vm => vm.Strings["UserRegistered.LogIn"], v => v.LogIng.Text));
            });
        }
    }
}
