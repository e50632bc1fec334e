/*
 * Backs the login screen: password login, fingerprint login through IUserBiometric, an
 * activation-code request, and navigation to sign-up, forgot password and the introduction.
 * Password login checks both entries and calls the login feature. It may offer to store the
 * credentials for biometric login, then tags push notifications with the user id and navigates to
 * the logged-in area. Fingerprint login happens in two steps: Biometric starts recognition, and
 * the Authenticated event later either runs LoginBiometric or resets the fingerprint state.
 * ShowFingerprint, ShowFingerprintButton and BiometricsInitiated hold that shared state, and each
 * command's IsExecuting is exposed as a bool property.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserLoginViewModel : BaseUserViewModel
    {
        private readonly IUserService _userService;
        private readonly IUserBiometric _userBiometric;
        private readonly IPushNotificationService _pushNotification;
        private readonly bool _flag1;
        private readonly bool _flag2;
        private readonly bool _flag3;
        private readonly bool _flag4;
        /// <summary>
        /// Each helper mirrors one command's IsExecuting; the matching properties return false
        /// while a helper is still null, before the constructor has assigned it.
        /// </summary>
        private ObservableAsPropertyHelper<bool> _biometricExecuting;
        private ObservableAsPropertyHelper<bool> _loginExecuting;
        private ObservableAsPropertyHelper<bool> _loginBiometricExecuting;
        private ObservableAsPropertyHelper<bool> _requestActivationCodeExecuting;

        [Reactive]
        public EntryUnderlinedViewModel UserName { get; set; }

        [Reactive]
        public EntryUnderlinedViewModel Password { get; set; }

        [Reactive]
        public bool ShowFingerprint { get; set; }

        [Reactive]
        public bool ShowFingerprintButton { get; set; }

        /// <summary>
        /// Guards Biometric against starting recognition twice; only ExecuteCancelBiometric sets it
        /// back to false.
        /// </summary>
        [Reactive]
        public bool BiometricsInitiated { get; set; }

        /// <summary>
        /// Returns true if the `Biometric` command is being executed
        /// </summary>
        public bool BiometricExecuting => _biometricExecuting?.Value ?? false;

        /// <summary>
        /// Returns true if the `Login` command is being executed
        /// </summary>
        public bool LoginExecuting => _loginExecuting?.Value ?? false;

        /// <summary>
        /// Returns true if the `LoginBiometric` command is being executed
        /// </summary>
        public bool LoginBiometricExecuting => _loginBiometricExecuting?.Value ?? false;

        /// <summary>
        /// Returns true if the `RequestActivationCode` command is being executed
        /// </summary>
        public bool RequestActivationCodeExecuting => _requestActivationCodeExecuting?.Value ?? false;

        /// <summary>
        /// Command that attempts to send the email and password to allow the user log in
        /// </summary>
        public ReactiveCommand<Unit, Unit> Biometric { get; }

        /// <summary>
        /// Command that cancels the biometric authentication and loggin process
        /// </summary>
        public ReactiveCommand<Unit, Unit> CancelBiometric { get; }

        /// <summary>
        /// Command that attempts to send the email and password to allow the user log in
        /// </summary>
        public ReactiveCommand<Unit, Unit> Login { get; }

        /// <summary>
        /// Logs in with the credentials held by IUserBiometric; it is invoked from the
        /// Authenticated event when recognition succeeds.
        /// </summary>
        public ReactiveCommand<Unit, Unit> LoginBiometric { get; }

        /// <summary>
        /// Command to go to UserRegister page
        /// </summary>
        public ReactiveCommand<Unit, Unit> SignUp { get; }

        /// <summary>
        /// Command to go to ForgotPassword page
        /// </summary>
        public ReactiveCommand<Unit, Unit> ForgotPassword { get; }

        /// <summary>
        /// Command to go to RequestActivationCode page
        /// </summary>
        public ReactiveCommand<Unit, Unit> RequestActivationCode { get; }

        /// <summary>
        ///     Command to go to introduction
        /// </summary>
        public ReactiveCommand<Unit, Unit> GoToIntroduction { get; }

        public UserLoginViewModel(IUserService userService = null, IUserBiometric userBiometric = null, IPushNotificationService pushNotification = null)
            : base(userService)
        {
            // Read from the base class property after base(userService) runs, so this field and
            // UserService refer to the same service.
            _userService = UserService;
            _userBiometric = userBiometric ?? Locator.Current.GetService<IUserBiometric>();
            _pushNotification = pushNotification ?? Locator.Current.GetService<IPushNotificationService>();

            // Setup runs first so the entries exist before the view or any command reads them.
            Setup();

            Biometric = ReactiveCommand.CreateFromTask(ExecuteBiometric);
            CancelBiometric = ReactiveCommand.Create(ExecuteCancelBiometric);
            Login = ReactiveCommand.CreateFromTask(ExecuteLogin);
            LoginBiometric = ReactiveCommand.CreateFromTask(ExecuteLoginBiometric);
            SignUp = ReactiveCommand.CreateFromTask(() => Navigator.FromLoginToSignUp());
            ForgotPassword = ReactiveCommand.CreateFromTask(() => Navigator.Push<UserForgotPasswordViewModel>(false));
            RequestActivationCode = ReactiveCommand.CreateFromTask(ExecuteRequestActivationCode);
            GoToIntroduction = ReactiveCommand.CreateFromTask(() => Navigator.FromLoginToIntroduction());

            _biometricExecuting = Biometric.IsExecuting.ToProperty(this, x => x.BiometricExecuting);
            _loginExecuting = Login.IsExecuting.ToProperty(this, x => x.LoginExecuting);
            _loginBiometricExecuting = LoginBiometric.IsExecuting.ToProperty(this, x => x.LoginBiometricExecuting);
            _requestActivationCodeExecuting = RequestActivationCode.IsExecuting.ToProperty(this, x => x.RequestActivationCodeExecuting);

            // A recognised fingerprint logs in with the stored credentials; a failed one brings the
            // button back.
            Observable.FromEvent<EventHandler<bool>, bool>(h => (s, ok) => h(ok), AddAuthenticatedHandler, RemoveAuthenticatedHandler)
                .Subscribe(ok =>
                {
                    if (ok)
                        Observable.Return(Unit.Default).InvokeCommand(LoginBiometric);
                    else
                        ExecuteCancelBiometric();
                })
                .DisposeWith(Disposables);

            CommandExceptionHandler(Biometric, CancelBiometric, Login, LoginBiometric, SignUp, ForgotPassword, RequestActivationCode, GoToIntroduction);
        }

        private void Setup()
        {
            UserName = new EntryUnderlinedViewModel
            {
                Placeholder = Strings["LoginView.EmailPlaceholder"]
            };
            Password = new EntryUnderlinedViewModel
            {
                Placeholder = Strings["LoginView.PasswordPlaceholder"]
            };
        }

        /// <summary>
        /// An inactive-user confirmation triggers RequestActivationCode for the current user name;
        /// every option, that one included, returns true.
        /// </summary>
        protected override bool ConfirmAction(Confirm option)
        {
            if (option == Confirm.UserIsInactive)
            {
                Observable.Return(Unit.Default).InvokeCommand(RequestActivationCode);
            }

            return true;
        }

        private async Task ExecuteBiometric()
        {
            // Repeated calls return here until ExecuteCancelBiometric resets the flag; for
            // example, when CanUseBiometric is false the flag stays true and the button stays
            // hidden, so later calls do nothing.
            if (BiometricsInitiated)
            {
                return;
            }

            BiometricsInitiated = true;

            ShowFingerprintButton = false;

            await _userBiometric.Init();
            if (!_userBiometric.CanUseBiometric)
            {
                return;
            }

            if (_userBiometric.IsUsingBiometric)
            {
                // Only Android sets the in-app fingerprint indicator; other platforms just start
                // Login.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    ShowFingerprint = true;
                }

                // The result is not awaited here: the outcome arrives through the Authenticated
                // event subscribed in the constructor.
                _userBiometric.Login();
            }
        }

        private void ExecuteCancelBiometric()
        {
            ShowFingerprint = false;
            ShowFingerprintButton = true;
            BiometricsInitiated = false;
        }

        private async Task ExecuteLogin()
        {
            // If either entry is null or empty, an alert is shown and the method returns without
            // calling the login service.
            if (string.IsNullOrEmpty(UserName.Text) || string.IsNullOrEmpty(Password.Text))
            {
                await UserInteraction.SafeHandle(new InteractionConfiguration
                {
                    InteractionType = InteractionType.Alert,
                    Title = "",
                    Message = "Please enter your e-mail and password",
                    Cancel = Strings["Alert.OkText"]
                });
                return;
            }

            // If the login feature throws, nothing below runs and the exception surfaces through
            // the command.
            await _userService.Features.Login.Execute(UserName.Text, Password.Text);

            // The offer appears only when biometrics are available but not yet in use; declining
            // it still continues to navigation.
            if (_userBiometric.CanUseBiometric && !_userBiometric.IsUsingBiometric)
            {
                var isConfigured = await UserInteraction.SafeHandle(
                    new InteractionConfiguration
                    {
                        InteractionType = InteractionType.Alert,
                        Title = Strings["Alert.BiometricsTitle"],
                        Message = Strings["Alert.BiometricsMessage"],
                        Cancel = Strings["Alert.NO"],
                        Ok = Strings["Alert.YES"]
                    });

                // A true answer passes the typed user name and password to Configure with true.
                if (isConfigured)
                {
                    await _userBiometric.Configure(true, UserName.Text, Password.Text);
                }
            }

            // The user id is tagged for push notifications before navigation, and only after a
            // login that did not throw.
            _pushNotification.SetUserTag(_userService.UserId);
            await Navigator.LoggedIn();
        }

        private async Task ExecuteLoginBiometric()
        {
            await _userService.Features.Login.Execute(_userBiometric.SecureUserName, _userBiometric.SecurePassword);
            await Navigator.LoggedIn();
            // ShowFingerprint is cleared only after navigation completes; a login that throws
            // leaves it set.
            ShowFingerprint = false;
        }

        private async Task ExecuteRequestActivationCode()
        {
            // Uses the current UserName text, so a request raised from ConfirmAction refers to
            // whatever the entry holds at that moment.
            var success = await UserService.Features.RequestActivationCode.Execute(UserName.Text);

            if (success)
            {
                // The alert is subscribed rather than awaited, so the command finishes without
                // waiting for it to be dismissed; a false result shows nothing.
                UserInteraction.SafeHandle(new InteractionConfiguration
                {
                    InteractionType = InteractionType.Alert,
                    Title = "",
                    Message = Strings["Alert.UserActivationCodeRequested"],
                    Cancel = Strings["Alert.OkText"]
                }).Subscribe();
            }
        }

        /// <summary>
        /// Add and remove hooks passed to Observable.FromEvent in the constructor.
        /// </summary>
        private void AddAuthenticatedHandler(EventHandler<bool> x)
        {
            _userBiometric.Authenticated += x;
        }

        private void RemoveAuthenticatedHandler(EventHandler<bool> x)
        {
            _userBiometric.Authenticated -= x;
        }
    }
}
