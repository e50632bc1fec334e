/*
 * Drives the forgot-password screen. The e-mail entry is checked through IValidationService on
 * every text change and whenever the entry is set to Validating, and only the resulting Valid
 * state enables Send. Send asks IUserService to start the password reset, turns biometric login
 * off if it was in use, shows a success or error alert, and then navigates back. NativeHelp only
 * navigates back. Services come from the constructor or, when those are null, from Splat's
 * Locator.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserForgotPasswordViewModel : BaseViewModel, IViewModel
    {
        private readonly IValidationService _validationService;
        private readonly IUserService _userService;
        private readonly IUserBiometric _userBiometric;
        private readonly bool _flag;
        /// <summary>
        /// Mirrors Send.IsExecuting; it stays null until the constructor assigns it, which is why
        /// Sending falls back to false.
        /// </summary>
        private ObservableAsPropertyHelper<bool> _sending;

        [Reactive] public EntryUnderlinedViewModel Email { get; set; }

        /// <summary>
        ///     Indicates whether or not the user is sending the instructions to restore the password of the account
        /// </summary>
        public bool Sending => _sending?.Value ?? false;

        /// <summary>
        ///     Command to send the instrucctions to restore the password 
        /// </summary>
        public ReactiveCommand<Unit, Unit> Send { get; }

        /// <summary>
        ///     Commando to show the native form for more help
        /// </summary>
        public ReactiveCommand<Unit, Unit> NativeHelp { get; }

        public UserForgotPasswordViewModel(IValidationService validationService = null, IUserService userService = null, IUserBiometric userBiometric = null)
        {
            _validationService = validationService ?? Locator.Current.GetService<IValidationService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            _userBiometric = userBiometric ?? Locator.Current.GetService<IUserBiometric>();

            // Setup runs before the subscriptions, so they see the created entry from the start;
            // because it is virtual and called from the constructor, an override runs before any
            // derived constructor body.
            Setup();

            // The entry is checked as it changes, and again when leaving it asks for validation.
            this.WhenAnyValue(x => x.Email.Text)
                .Subscribe(EmailChanged);
            // EmailChanged never sets Validating, so its writes to Validation cannot re-trigger
            // this subscription.
            this.WhenAnyValue(x => x.Email.Validation)
                .Where(x => x == EntryValidation.Validating)
                .Subscribe(x => EmailChanged(Email.Text));

            // Sending is possible once the entry holds a valid e-mail address; after the answer
            // the screen goes back.
            Send = ReactiveCommand.CreateFromTask(SendCode, this.WhenAnyValue(x => x.Email.Validation, v => v == EntryValidation.Valid));
            // ReactiveCommand emits only after SendCode completes without throwing, so a failed
            // request leaves the screen open.
            Send.Subscribe(Cancel);
            NativeHelp = ReactiveCommand.Create(() => Cancel(Unit.Default));

            _sending = Send.IsExecuting.ToProperty(this, x => x.Sending);

            CommandExceptionHandler(Send, NativeHelp);
        }

        protected virtual void Setup()
        {
            Email = new EntryUnderlinedViewModel
            {
                Title = Strings["UserForgot.EmailTitle"],
                Placeholder = Strings["UserForgot.EmailPlaceholder"]
            };
        }

        private async Task SendCode()
        {
            var success = await _userService.Features.UserForgotPassword.Execute(Email.Text);
            // Init runs before CanUseBiometric and IsUsingBiometric are read; biometric login is
            // disabled whatever the reset result.
            await _userBiometric.Init();
            if (_userBiometric.CanUseBiometric && _userBiometric.IsUsingBiometric)
            {
                await _userBiometric.Configure(false, string.Empty, string.Empty);
            }

            var interactionConfiguration = new InteractionConfiguration
            {
                InteractionType = InteractionType.Alert,
                Title = success ? Strings["Alert.ForgotPasswordSuccessTitle"] : "Error",
                Cancel = Strings["Alert.OkText"],
                Message = success ? Strings["Alert.ForgotPasswordSuccessMessage"] : "Something went wrong"
            };

            await UserInteraction.SafeHandle(interactionConfiguration);
        }

        private void Cancel(Unit x)
        {
            Navigator.Back();
        }

        private void EmailChanged(string text)
        {
            // Null or empty text gives None rather than Invalid, so a cleared entry shows no error
            // yet still keeps Send disabled, since only Valid enables it.
            if (string.IsNullOrEmpty(text))
            {
                Email.Validation = EntryValidation.None;
            }
            else
            {
                Email.Validation = _validationService.IsValidEmail(text)
                    ? EntryValidation.Valid
                    : EntryValidation.Invalid;
            }
        }
    }
}
