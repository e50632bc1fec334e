/*
 * Wires the user options page to its view model with ReactiveUI bindings. On setup it runs the
 * view model's Load command once that command exists, pushes the user's initials and name and
 * localized captions into the controls, and ties each tappable option to a view model command. Two
 * flags, ShowingDeleteAccount and ShowingDeleteAccountConfirmation, choose between the option list
 * and the two delete-account panels. Every binding's disposable is handed to the caller's
 * callback, which sets how long the binding lasts.
 */
using System;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.XamarinForms.Views;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    [XamlFilePath("Views/User/UserOptions.xaml")]
    public partial class UserOptions : BaseView<UserOptionsViewModel>
    {
        /// <summary>
        /// The callback d takes each binding's IDisposable, so the caller decides when all of these
        /// bindings are torn down together.
        /// </summary>
        private void SetupBindings(Action<IDisposable> d)
        {
            // WhenAnyValue emits again whenever ViewModel or its Load property changes, so Load
            // runs for each new non-null command; the null filter skips the state before a view
            // model is attached.
            this.WhenAnyValue(v => v.ViewModel.Load)
                .Where(x => x != null)
                .Select(x => System.Reactive.Unit.Default)
                .InvokeCommand(this, v => v.ViewModel.Load);
			
            d(this.OneWayBind(ViewModel, vm => vm.Initials, v => v.Initials.Text));
            d(this.OneWayBind(ViewModel, vm => vm.UserName, v => v.UserName.Text));
            d(this.BindCommand(ViewModel, vm => vm.Back, v => v.TapBack));
            d(this.BindCommand(ViewModel, vm => vm.YourOrders, v => v.OptionYourOrders));
            d(this.BindCommand(ViewModel, vm => vm.TransactionsHistory, v => v.OptionTransactions));
            d(this.BindCommand(ViewModel, vm => vm.Payment, v => v.OptionPayment));
            // Tapping the profile option, the communications link and the change-password link all
            // run the same Profile command.
            d(this.BindCommand(ViewModel, vm => vm.Profile, v => v.OptionUserProfile));
            d(this.BindCommand(ViewModel, vm => vm.Help, v => v.OptionHelp));
            d(this.BindCommand(ViewModel, vm => vm.TermAndConditions, v => v.OptionTermsAndConditions));
            d(this.BindCommand(ViewModel, vm => vm.Payment, v => v.OptionPayment));
            // This button only opens the delete-account panel; the account is not deleted until
            // DeleteAccount runs from the confirmation panel.
            d(this.BindCommand(ViewModel, vm => vm.ShowDeleteAccount, v => v.OptionDeleteAccount));
            d(this.BindCommand(ViewModel, vm => vm.Profile, v => v.TapCommunications));
            d(this.BindCommand(ViewModel, vm => vm.Profile, v => v.TapChangePassword));
            d(this.BindCommand(ViewModel, vm => vm.LogOut, v => v.LogOut));

            // Two bindings write the same IsVisible, so whichever flag changed last wins; for
            // example, ShowingDeleteAccount turning true hides sign-out even if the confirmation
            // flag is still false.
            d(this.OneWayBind(ViewModel, vm => vm.ShowingDeleteAccount, v => v.LogOut.IsVisible, c => !c));
            d(this.OneWayBind(ViewModel, vm => vm.ShowingDeleteAccountConfirmation, v => v.LogOut.IsVisible, c => !c));
            // These two panels follow their flags directly, while the option list and delete
            // option below take the inverse.
            d(this.OneWayBind(ViewModel, vm => vm.ShowingDeleteAccount, v => v.DeleteAccountView.IsVisible));
            d(this.OneWayBind(ViewModel, vm => vm.ShowingDeleteAccountConfirmation, v => v.DeleteAccountConfirmationView.IsVisible));
            d(this.OneWayBind(ViewModel, vm => vm.ShowingDeleteAccount, v => v.OptionView.IsVisible, c => !c));
            d(this.OneWayBind(ViewModel, vm => vm.ShowingDeleteAccountConfirmation, v => v.OptionView.IsVisible, c => !c));
            d(this.OneWayBind(ViewModel, vm => vm.ShowingDeleteAccount, v => v.OptionDeleteAccount.IsVisible, c => !c));
            d(this.OneWayBind(ViewModel, vm => vm.ShowingDeleteAccountConfirmation, v => v.OptionDeleteAccount.IsVisible, c => !c));

            // Both close buttons, on the first panel and the confirmation panel, run the same
            // HideDeleteAccount command.
            d(this.BindCommand(ViewModel, vm => vm.HideDeleteAccount, v => v.CloseDeleteAccountView));
            d(this.BindCommand(ViewModel, vm => vm.HideDeleteAccount, v => v.CloseDeleteAccountViewConfirm));
            // The flow runs in order: ShowDeleteAccount, then ShowDeleteAccountConfirmation from
            // the first panel, then DeleteAccount.
            d(this.BindCommand(ViewModel, vm => vm.ShowDeleteAccountConfirmation, v => v.ProceedToConfirmation));
            d(this.BindCommand(ViewModel, vm => vm.DeleteAccount, v => v.DeleteAccount));

            // Panel texts come from the view model's Strings lookup by key, so a change to the
            // lookup's contents shows through these one-way bindings.
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserDetails.DeleteAccountChangePasswordText"], v => v.ChangePasswordText.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserDetails.DeleteAccountChangePasswordLink"], v => v.ChangePasswordLink.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserDetails.DeleteAccountTurnOffNotificationsText"], v => v.TurnOffNotificationsText.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserDetails.DeleteAccountChangePreferencesText"], v => v.ChangeCommunicationsText.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserDetails.DeleteAccountChangePreferencesLink"], v => v.ChangeCommunicationsLink.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserDetails.DeleteAccountConfirmationTitle"], v => v.ConfirmationDeleteTitle.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserDetails.DeleteAccountConfirmationText"], v => v.ConfirmationDeleteText.Text));

            // The loader appears while the view model's Loading flag is true.
            d(this.OneWayBind(ViewModel, vm => vm.Loading, v => v.Loader.IsVisible));
            // The remaining captions, including each option's Title and the sign-out label, are
            // filled from the same keyed string lookup.
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserView.Navigationbar.Title"], v => v.PageTitle.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserView.Hey"], v => v.Hey.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserView.YourOrders"], v => v.OptionYourOrders.Title));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserView.TransactionHistory"], v => v.OptionTransactions.Title));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserView.Payment"], v => v.OptionPayment.Title));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserView.Profile"], v => v.OptionUserProfile.Title));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserView.Help"], v => v.OptionHelp.Title));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserView.TermAndConditions"], v => v.OptionTermsAndConditions.Title));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["UserView.SignOut"], v => v.LogOut.Text));
        }
    }
}
