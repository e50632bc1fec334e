/*
 * Drives a change-password form in which three underlined entries (old, new and confirm) are
 * validated as their text changes, and the change request can run only when all three report OK.
 * ChangePassword sends the old and new text to the user service and yields a bool. True leads to
 * PasswordChanged, which may reset biometric settings, shows a success alert and navigates back.
 * False leads to ErrorChanging, which shows an error alert.
 */
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserChangePasswordViewModel : BaseUserViewModel
    {
        private readonly IValidationService _validationService;
        private readonly IUserBiometric _userBiometric;
        private readonly bool _isValidation;

        [Reactive]
        public EntryUnderlinedViewModel OldPassword { get; set; }

        [Reactive]
        public EntryUnderlinedViewModel NewPassword { get; set; }

        [Reactive]
        public EntryUnderlinedViewModel ConfirmPassword { get; set; }

        
        /// <summary>
        /// True while ChangePassword is running, fed from its IsExecuting stream below.
        /// </summary>
        [ObservableAsProperty]
        public bool ChangingPassword { get; }

       
        public ReactiveCommand<Unit, bool> ChangePassword { get; }

        public ReactiveCommand<Unit, Unit> PasswordChanged { get; }

        public ReactiveCommand<Unit, Unit> ErrorChanging { get; }
       

        public UserChangePasswordViewModel(
            IValidationService validationService = null,
            IUserBiometric userBiometric = null)
            : base(null, null)
        {
            // Null arguments fall back to the services registered with the Splat locator, so
            // callers may pass their own implementations or nothing.
            _validationService = validationService ?? Locator.Current.GetService<IValidationService>();
            _userBiometric = userBiometric ?? Locator.Current.GetService<IUserBiometric>();

            // Must run before the subscriptions below, because the validation methods dereference
            // the three entries directly and stay attached to the instances created here, even if
            // those properties are later replaced.
            Setup();

            // Enables ChangePassword only when every entry's Validation is OK, so one entry still
            // at None or Error, such as an empty confirm field, keeps the command disabled.
            var canChangePassword = this.WhenAny(
                x => x.OldPassword.Validation,
                x => x.NewPassword.Validation,
                x => x.ConfirmPassword.Validation,
                (old, newPassword, confirm)
                    => old.Value == EntryValidation.OK &&
                    newPassword.Value == EntryValidation.OK &&
                    confirm.Value == EntryValidation.OK);

            PasswordChanged = ReactiveCommand.CreateFromTask(async () =>
            {
                // Configure(false, null, null) is called only when biometrics are both available
                // and currently in use.
                var fingerprintConfig = await _userBiometric.Init();
                if (fingerprintConfig.CanUseBiometric && fingerprintConfig.IsUsingBiometric)
                {
                    await fingerprintConfig.Configure(false, null, null);
                }

                var config = new InteractionConfiguration
                {
                    InteractionType = InteractionType.Alert,
                    Cancel = Strings["Alert.OkText"],
                    Message = Strings["Alert.ChangePasswordSuccessMessage"]
                };

                // The alert is subscribed to but not awaited, so the command completes, and the
                // navigation below runs, without waiting for the user to dismiss it.
                UserInteraction
                    .Handle(config)
                    .ObserveOn(Scheduler)
                    .Subscribe();
            });

            PasswordChanged
                .Do(x =>
                {
                    Navigator.Back();
                })
                .Subscribe()
                .DisposeWith(Disposables);

            ErrorChanging = ReactiveCommand.Create(() =>
            {
                var config = new InteractionConfiguration
                {
                    InteractionType = InteractionType.Alert,
                    Cancel = Strings["Alert.OkText"],
                    Message = Strings["Alert.ChangePasswordErrorMessage"]
                };

                UserInteraction
                    .Handle(config)
                    .ObserveOn(Scheduler)
                    .Subscribe();
            });

            // Passes the raw entry text, and the bool result decides which follow-up command runs.
            ChangePassword = ReactiveCommand.CreateFromTask(async () =>
            {
                return await UserService.Features.UserChangePassword.Execute(
                    OldPassword.Text,
                    NewPassword.Text);
            },
            canChangePassword);

            ChangePassword
                .IsExecuting
                .ToPropertyEx(this, x => x.ChangingPassword);


            // A true result invokes PasswordChanged, while a false result goes to ErrorChanging
            // below.
            ChangePassword
                .Where(x => x)
                .Select(x => Unit.Default)
                .InvokeCommand(PasswordChanged);

            ChangePassword
                .Where(x => !x)
                .Select(x => Unit.Default)
                .InvokeCommand(ErrorChanging);


            OldPasswordSubscriptions();
            NewPasswordSubscriptions();
            ConfirmPasswordSubscriptions();
            this.CommandExceptionHandler(ChangePassword);
            this.CommandExceptionHandler(PasswordChanged, ErrorChanging);
        }

        void Setup()
        {
            OldPassword = new EntryUnderlinedViewModel()
            {
                Title = Strings["UserChangePassword.OldPassword"],
                Placeholder = Strings["UserChangePassword.OldPassword"],
            };

            NewPassword = new EntryUnderlinedViewModel()
            {
                Title = Strings["UserChangePassword.NewPassword"],
                Placeholder = Strings["UserChangePassword.NewPassword"],
            };

            ConfirmPassword = new EntryUnderlinedViewModel
            {
                Title = Strings["UserChangePassword.ConfirmPassword"],
                Placeholder = Strings["UserChangePassword.ConfirmPassword"],
            };
        }

        void OldPasswordSubscriptions()
        {
            // Reacts only while the entry is in State None with Validation set to Validate. The
            // handler then sets Validation to None, OK or Error, so its own change fails this
            // filter and cannot loop.
            OldPassword
             .WhenAnyPropertyChanged()
             .Where(x => x.State == EntryState.None && x.Validation == EntryValidation.Validate)
             .Select(x => x.Text)
             .Do(password =>
             {
                 if (string.IsNullOrEmpty(password))
                 {
                     OldPassword.Validation = EntryValidation.None;
                     return;
                 }

                 OldPassword.Validation = _validationService.IsValidPassword(password)
                     ? EntryValidation.OK
                     : EntryValidation.Error;
             })
             .Subscribe();
        }

        void NewPasswordSubscriptions()
        {
            NewPassword
             .WhenAnyPropertyChanged()
             .Where(x => x.State == EntryState.None && x.Validation == EntryValidation.Validate)
             .Select(x => x.Text)
             .Do(password =>
             {
                 // Clearing the new password also resets the confirm entry. Because its Validation
                 // is set to None first, emptying its Text does not pass the confirm handler's
                 // filter, which needs Validate.
                 if (string.IsNullOrEmpty(password))
                 {
                     NewPassword.Validation = EntryValidation.None;
                     ConfirmPassword.Validation = EntryValidation.None;
                     ConfirmPassword.Text = "";

                     return;
                 }

                 NewPassword.Validation = _validationService.IsValidPassword(password)
                     ? EntryValidation.OK
                     : EntryValidation.Error;

                 // An existing confirm value is rechecked and is OK only if the new password is
                 // itself OK and both strings match exactly; for example, "abc1" against "Abc1"
                 // gives Error.
                 if (!string.IsNullOrEmpty(ConfirmPassword.Text))
                     ConfirmPassword.Validation = NewPassword.Validation == EntryValidation.OK && password.Equals(ConfirmPassword.Text)
                         ? EntryValidation.OK
                         : EntryValidation.Error;
             })
             .Subscribe();
        }

        void ConfirmPasswordSubscriptions()
        {
            ConfirmPassword
            .WhenAnyPropertyChanged()
            .Where(x => x.State == EntryState.None && x.Validation == EntryValidation.Validate)
            .Select(x => x.Text)
            .Do(password =>
            {
                if (string.IsNullOrEmpty(password))
                {
                    ConfirmPassword.Validation = EntryValidation.None;
                    return;
                }

                // This rule check stands only while the new entry is empty, and otherwise the
                // match result below overwrites it.
                ConfirmPassword.Validation = _validationService.IsValidPassword(password)
                    ? EntryValidation.OK
                    : EntryValidation.Error;

                if (string.IsNullOrEmpty(NewPassword.Text))
                    return;

                // Both entries get the same match result, so a mismatch marks the pair as Error
                // and a match marks both OK, with no fresh rule check on the new password here.
                NewPassword.Validation = NewPassword.Text.Equals(ConfirmPassword.Text)
                    ? EntryValidation.OK
                    : EntryValidation.Error;

                ConfirmPassword.Validation = NewPassword.Text.Equals(ConfirmPassword.Text)
                    ? EntryValidation.OK
                    : EntryValidation.Error;
            })
            .Subscribe();
        }
    }
}
