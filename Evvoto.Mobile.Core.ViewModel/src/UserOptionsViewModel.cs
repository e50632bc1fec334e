/*
 * Backs the user options screen: Load reads the current user from UserService into the name and
 * initials properties. The other commands push another screen through Navigator, open the help or
 * terms address in the system browser or an in-app web view, or log the user out. Deleting an
 * account is a two-step panel driven by two flags, and DeleteAccount deletes, hides the panel and
 * logs out, in that order. Loading mirrors the running state of Load and DeleteAccount, and every
 * command is passed to CommandExceptionHandler.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserOptionsViewModel : BaseUserViewModel
    {
        #region props

        [Reactive]
        public string UserName { get; set; }

        [Reactive]
        public string FirstName { get; set; }

        [Reactive]
        public string Initials { get; set; }

        [Reactive]
        public bool Loading { get; set; }

        /// <summary>
        /// Together with ShowingDeleteAccountConfirmation this holds the delete panel state; every
        /// method here that sets them leaves at most one of the two true.
        /// </summary>
        [Reactive]
        public bool ShowingDeleteAccount { get; set; }

        [Reactive]
        public bool ShowingDeleteAccountConfirmation { get; set; }

        #endregion

        #region commands

        public ReactiveCommand<Unit, Unit> Load { get; }
        public ReactiveCommand<Unit, Unit> YourOrders { get; }

        public ReactiveCommand<Unit, Unit> TransactionsHistory { get; }

        public ReactiveCommand<Unit, Unit> Payment { get; }

        public ReactiveCommand<Unit, Unit> Profile { get; }

        public ReactiveCommand<Unit, Unit> Address { get; }

        public ReactiveCommand<Unit, Unit> Help { get; }

        public ReactiveCommand<Unit, Unit> TermAndConditions { get; }

        public ReactiveCommand<Unit, Unit> LogOut { get; }

        public ReactiveCommand<Unit, Unit> Faq { get; }

        public ReactiveCommand<Unit, Unit> Feedback { get; }

        public ReactiveCommand<Unit, Unit> NativeHelp { get; }

        public ReactiveCommand<Unit, Unit> NativeTerms { get; }

        public ReactiveCommand<Unit, Unit> DeleteAccount { get; }

        public ReactiveCommand<Unit, Unit> ChangePassword { get; }

        public ReactiveCommand<Unit, Unit> ShowDeleteAccount { get; }

        public ReactiveCommand<Unit, Unit> ShowDeleteAccountConfirmation { get; }

        public ReactiveCommand<Unit, Unit> HideDeleteAccount { get; } 
        #endregion

        public UserOptionsViewModel() : base(null, null)
        {
            // LoadUser fills the properties synchronously when it is called, and the observable it
            // returns only signals completion.
            Load = ReactiveCommand.CreateFromObservable<Unit, Unit>(LoadUser);
            YourOrders = ReactiveCommand.CreateFromTask(() => Navigator.Push<YourOrdersViewModel>(false));
            TransactionsHistory = ReactiveCommand.CreateFromTask(() => Navigator.Push<TransactionHistoryViewModel>(false));
            Payment = ReactiveCommand.CreateFromTask(() => Navigator.Push<UserPaymentsViewModel>(false));
            // The profile opens from the options and from the links of the delete-account panel,
            // which it closes.
            Profile = ReactiveCommand.CreateFromTask(DeleteAccountCancel);
            Address = ReactiveCommand.CreateFromTask(() => Navigator.Push<UserAddressesViewModel>(false));
            // Help and TermAndConditions open the address outside the app, while NativeHelp and
            // NativeTerms push a WebViewModel with the same address and a localized title.
            Help = ReactiveCommand.CreateFromTask(() => Browser.OpenAsync(new Uri(AppConfig.Help), BrowserLaunchMode.SystemPreferred));
            TermAndConditions = ReactiveCommand.CreateFromTask(() => Browser.OpenAsync(new Uri(AppConfig.TermAndConditions), BrowserLaunchMode.SystemPreferred));
            NativeHelp = ReactiveCommand.CreateFromTask(() => Navigator.Push(new WebViewModel { Title = Strings["UserView.Help"], Url = AppConfig.Help }, false));
            NativeTerms = ReactiveCommand.CreateFromTask(() => Navigator.Push(new WebViewModel { Title = Strings["UserView.TermAndConditions"], Url = AppConfig.TermAndConditions }, false));
            Feedback = ReactiveCommand.CreateFromTask(() => Navigator.Push<SendFeedbackViewModel>(false));
            ChangePassword = ReactiveCommand.CreateFromTask(() => Navigator.Push<UserChangePasswordViewModel>(false));
            LogOut = ReactiveCommand.CreateFromTask(async () =>
            {
                // The user session is cleared before the navigator moves to the logged-out
                // screens.
                UserService.LogOut();
                await Navigator.LogOut();
            });
            ShowDeleteAccount = ReactiveCommand.Create(doshowdelete);
            ShowDeleteAccountConfirmation = ReactiveCommand.Create(doshowconfirmation);
            HideDeleteAccount = ReactiveCommand.Create(dohidedelete);
            // A deleted account is logged out to the start screens.
            DeleteAccount = ReactiveCommand.CreateFromTask(async () =>
            {
                // If the deletion fails, the following steps are skipped, so the panel stays as it
                // was and the user stays logged in.
                await DoDeleteAccount();
                dohidedelete();
                UserService.LogOut();
                await Navigator.LogOut();
            });

            // Both commands write the same Loading flag, so it follows whichever changed last: if
            // Load finishes while DeleteAccount is still running, Loading turns false.
            SetLoading(Load, DeleteAccount);
            CommandExceptionHandler(Load, YourOrders, TransactionsHistory, Payment, Profile, Address, Help, TermAndConditions,
                NativeHelp, NativeTerms, Feedback, ChangePassword, LogOut, ShowDeleteAccount, ShowDeleteAccountConfirmation,
                HideDeleteAccount, DeleteAccount);
        }

        private void SetLoading(params ReactiveCommand<Unit, Unit>[] commands)
        {
            commands.ToList().ForEach(command => { command.IsExecuting.Subscribe(x => Loading = x); });
        }

        private IObservable<Unit> LoadUser(Unit c)
        {
            var userData = UserService.GetCurrent();
            // Example: first name "anna" and last name "smith" give UserName "anna smith",
            // FirstName "anna" and Initials "A S", the upper-cased first letters joined by a
            // space.
            UserName = userData.firstName + ' ' + userData.lastName;
            FirstName = userData.firstName;
            Initials = $"{userData.firstName.ToUpper().FirstOrDefault()} {userData.lastName.ToUpper().FirstOrDefault()}";
            return Observable.Return(Unit.Default);
        }

       
        private async Task DeleteAccountConfirm()
        {
            await Navigator.FromOptionsToUserDetails();
            ShowingDeleteAccount = false;
            ShowingDeleteAccountConfirmation = false;
        }

        /// <summary>
        /// Navigation runs first and the flags are cleared only after it completes, so a failed
        /// navigation leaves the panel showing.
        /// </summary>
        private async Task DeleteAccountCancel()
        {
            await Navigator.FromOptionsToUserDetails();
            ShowingDeleteAccount = false;
            ShowingDeleteAccountConfirmation = false;
        }

        /// <summary>
        /// doshowdelete, doshowconfirmation and dohidedelete each set both flags at once, so the
        /// first delete step and the confirmation step replace each other rather than both showing.
        /// </summary>
        private void doshowdelete()
        {
            ShowingDeleteAccount = true;
            ShowingDeleteAccountConfirmation = false;
        }

        private void dohidedelete()
        {
            ShowingDeleteAccount = false;
            ShowingDeleteAccountConfirmation = false;
        }

        private void doshowconfirmation()
        {
            ShowingDeleteAccount = false;
            ShowingDeleteAccountConfirmation = true;
        }

        /// <summary>
        /// Awaiting the Execute observable waits for the account-deletion command in
        /// UserService.Features to complete and rethrows its error, which stops DeleteAccount
        /// before logout.
        /// </summary>
        private async Task DoDeleteAccount()
        {
            await UserService.Features.DeleteAccount.Execute();
        }
    }
}
