/*
 * Sets up the account options page. The constructor binds the back command, and each activation
 * fills the labels with localized text and attaches tap recognizers. When the static
 * IsVerificationRequired flag is set, the first activation clears it, binds PreferencesConfirm to
 * two cancel controls and executes that command once. The flag is static, so any code that sets it
 * affects the next UserOptions instance to activate.
 */
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Infrastructure.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Navigation;
using Evvoto.Mobile.Core.PlatformSpecifics.Interfaces;
using Evvoto.Mobile.Core.Profiling;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Controls.Popups;
using Evvoto.Mobile.Core.XamarinForms.Helpers;
using Evvoto.Mobile.Core.XamarinForms.Views;
using RENBEMEX.Helpers;
using Rg.Plugins.Popup.Services;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    public partial class UserOptions : BaseView<UserOptionsViewModel>
    {
        public UserOptions()
        {
            InitializeComponent();
            // Resolves the platform-registered StatusBarColour delegate and calls it with two
            // colours; this runs once per construction, not on each activation.
            DependencyService.Get<StatusBarColour>().Invoke(Resx.Color.Grey, Colors.Primary);

            // Bound outside WhenActivated, so this binding is not added to the activation
            // disposables and is not torn down on deactivation.
            this.BindCommand(
                ViewModel,
                viewModel => viewModel.Back,
                view => view.TapBack);

            this.WhenActivated(disposables =>
            {
                if (IsVerificationRequired)
                {
                    // Cleared before the bindings and Execute, so the verification steps run only
                    // on the first activation after the flag is set.
                    IsVerificationRequired = false;

                    // Added to the activation disposables, so the binding is disposed on
                    // deactivation; the button is enabled only while DeleteAccountView is visible.
                    disposables.Add(
                        this.BindCommand(
                            ViewModel,
                            viewModel => viewModel.PreferencesConfirm,
                            view => view.CloseDeleteAccountView,
                            this.WhenAnyValue(view => view.DeleteAccountView.IsVisible)));

                    // Binds the same PreferencesConfirm command to the second cancel button, which
                    // is enabled only while ProceedToConfirmation is visible.
                    disposables.Add(
                        this.BindCommand(
                            ViewModel,
                            viewModel => viewModel.PreferencesConfirm,
                            view => view.CloseDeleteAccountViewConfirm,
                            this.WhenAnyValue(view => view.ProceedToConfirmation.IsVisible)));

                    // Runs PreferencesConfirm directly with Unit.Default, without waiting for
                    // either cancel button to be tapped.
                    ViewModel.PreferencesConfirm.Execute(Unit.Default);
                }

                // All label texts are reassigned on every activation from the localized resources.
                ChangeCommunicationsLink.Text = Resx.LocalizedString.ManageOption_ChangeMarketingPreferences;
                ChangeCommunicationsText.Text = Resx.LocalizedString.ManageOption_ChangeNotificationPreferences;
                ChangePasswordLink.Text = Resx.LocalizedString.ManageOption_ChangePassword;
                ChangePasswordText.Text = Resx.LocalizedString.ManageOption_PasswordSecurity;
                CloseDeleteAccountView.Text = Resx.LocalizedString.Cancel;
                CloseDeleteAccountViewConfirm.Text = Resx.LocalizedString.Cancel;
                ConfirmationDeleteText.Text = Resx.LocalizedString.DeleteAccount_Confirmation_Text;
                ConfirmationDeleteTitle.Text = Resx.LocalizedString.DeleteAccount_Confirmation_Title;
                PageTitle.Text = Resx.LocalizedString.MyAccount_Title;
                DeleteAccount.Text = Resx.LocalizedString.DeleteAccount_Confirmation_Delete;
                Hey.Text = Resx.LocalizedString.Hey;
                LogOut.Text = Resx.LocalizedString.MyAccount_Logout;
                OptionDeleteAccount.Text = Resx.LocalizedString.DeleteAccount_Prompt;
                OptionHelp.Text = Resx.LocalizedString.MyAccount_Help;
                OptionPayment.Text = Resx.LocalizedString.MyAccount_PaymentMethod;
                OptionTermsAndConditions.Text = Resx.LocalizedString.MyAccount_TermsAndConditions;
                OptionTransactions.Text = Resx.LocalizedString.MyAccount_MyTransactions;
                OptionUserProfile.Text = Resx.LocalizedString.MyAccount_UserProfile;
                OptionYourOrders.Text = Resx.LocalizedString.MyAccount_YourOrders;
                ProceedToConfirmation.Text = Resx.LocalizedString.Continue;
                TurnOffNotificationsText.Text = Resx.LocalizedString.ManageOption_TurnOffMarketingComms;

                // These recognizers are added on activation only when not already attached.
                if (!ChangeCommunicationsText.GestureRecognizers.Contains(TapCommunications))
                    ChangeCommunicationsText.GestureRecognizers.Add(TapCommunications);
                // The Contains checks matter because activation can repeat; without them each
                // reactivation would add another recognizer and one tap would fire the handler
                // several times.
                if (!ChangePasswordText.GestureRecognizers.Contains(TapChangePassword))
                    ChangePasswordText.GestureRecognizers.Add(TapChangePassword);
            });
        }

        /// <summary>
        /// Static, so the value is shared by all UserOptions instances, not held per page.
        /// </summary>
        public static bool IsVerificationRequired { get; set; }
    }
}
