/*
 * Signs a user back in when their session needs renewing, either with biometrics or with email and
 * password. Biometric checks device support and either shows the login form or starts a biometric
 * prompt. The biometric service's Authenticated event is turned into a stream that shows the form
 * on failure and runs LoginBiometric on success. Login stays disabled until there is internet and
 * both fields pass validation; it then signs in, may offer to enable biometrics, and navigates
 * through ReLogged. Cancel logs the user out instead.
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
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserReLoginViewModel : BaseUserViewModel
    {
	    private readonly IValidationService _validationService;
	    private readonly IUserService _userService;
	    private readonly IUserBiometric _userBiometric;
	    #region Properties
        [Reactive]
        public EntryUnderlinedViewModel UserName { get; set; }

        [Reactive]
        public EntryUnderlinedViewModel Password { get; set; }

        [Reactive]
        public bool ShowLogin { get; set; }

        [Reactive]
        public bool ShowFingerprint { get; set; }

        #endregion

        #region State

        private readonly bool _biometricExecuting;
		private readonly ObservableAsPropertyHelper<bool> _biometricExecutingHelper;
		[ObservableAsProperty]
		public bool BiometricExecuting => _biometricExecutingHelper?.Value ?? false;

		private readonly bool _loginExecuting;
		private readonly ObservableAsPropertyHelper<bool> _loginExecutingHelper;
		[ObservableAsProperty]
		public bool LoginExecuting => _loginExecutingHelper?.Value ?? false;

		private readonly bool _loginBiometricExecuting;
		private readonly ObservableAsPropertyHelper<bool> _loginBiometricExecutingHelper;
		[ObservableAsProperty]
		public bool LoginBiometricExecuting => _loginBiometricExecutingHelper?.Value ?? false;

		#endregion
		
		#region Commands

		public ReactiveCommand<Unit, Unit> Biometric { get; }
		public ReactiveCommand<Unit, Unit> CancelBiometric { get; }
		public ReactiveCommand<Unit, Unit> Login { get; }
		public ReactiveCommand<Unit, Unit> LoginBiometric { get; }
		public ReactiveCommand<Unit, Unit> Cancel { get; }

        #endregion

        public UserReLoginViewModel(IValidationService validationService = null, IUserService userService = null, IUserBiometric userBiometric = null)
            : base(userService)
        {
	        _validationService = validationService ?? Locator.Current.GetService<IValidationService>();
	        // This reads the base class's UserService after base(userService), so both names refer
	        // to the instance the base holds.
	        _userService = UserService;
	        _userBiometric = userBiometric ?? Locator.Current.GetService<IUserBiometric>();

	        // Setup creates the entry view models whose Text values the Login can-execute
	        // observes.
	        Setup();

	        Biometric = ReactiveCommand.CreateFromTask(InitAction);
	        CancelBiometric = ReactiveCommand.Create(CancelBioAction);
	        // Login is enabled only while LoginExecutingCan returns true for the current
	        // connection state and field values.
	        Login = ReactiveCommand.CreateFromTask(LoginAction,
		        this.WhenAny(x => x.HasInternet, x => x.UserName.Text, x => x.Password.Text, LoginExecutingCan));
	        LoginBiometric = ReactiveCommand.CreateFromTask(LoginBiometricAction);
	        // Giving up on signing back in logs the user out to the start screens.
	        Cancel = ReactiveCommand.CreateFromTask(async () =>
	        {
		        _userService.LogOut();
		        await Navigator.LogOut();
	        });

	        _biometricExecutingHelper = Biometric.IsExecuting.ToProperty(this, x => x.BiometricExecuting);
	        _loginExecutingHelper = Login.IsExecuting.ToProperty(this, x => x.LoginExecuting);
	        _loginBiometricExecutingHelper = LoginBiometric.IsExecuting.ToProperty(this, x => x.LoginBiometricExecuting);

	        // Subscribing attaches to Authenticated and disposing detaches. Every result first
	        // passes through BiometricResultAction, and only true results go on to run
	        // LoginBiometric.
	        Observable.FromEventPattern<bool>(SubscribeBio, UnsubscribeBio)
		        .Do(BiometricResultAction)
		        .Where(x => x.EventArgs)
		        .Select(x => Unit.Default)
		        .InvokeCommand(LoginBiometric);

	        CommandExceptionHandler(Biometric, CancelBiometric, Login, LoginBiometric, Cancel);
        }

        void Setup()
        {
            UserName = new EntryUnderlinedViewModel
            {
                Placeholder = this.Strings["LoginView.EmailPlaceholder"]
            };

            Password = new EntryUnderlinedViewModel
            {
                Placeholder = this.Strings["LoginView.PasswordPlaceholder"]
            };
        }

        /// <summary>
        /// Init must finish before CanUseBiometric and IsUsingBiometric are read. Without biometric
        /// support, or without biometrics set up, the login form is shown instead of a prompt.
        /// </summary>
        private async Task InitAction()
        {
	        await _userBiometric.Init();
	        if (!_userBiometric.CanUseBiometric)
	        {
		        ShowLogin = true;
		        return;
	        }
	        if (_userBiometric.IsUsingBiometric)
	        {
		        // Only on Android does the view model show its own fingerprint overlay; other
		        // platforms get nothing extra here.
		        if (DeviceInfo.Platform == DevicePlatform.Android)
		        {
			        ShowFingerprint = true;
		        }
		        // The outcome arrives through the Authenticated event, not as a return value.
		        _userBiometric.Login();
	        }
	        else
	        {
		        ShowLogin = true;
	        }
        }

        /// <summary>
        /// Only the overlay is hidden; ShowLogin is left as it is.
        /// </summary>
        private void CancelBioAction()
        {
	        ShowFingerprint = false;
        }

        private bool LoginExecutingCan(IObservedChange<UserReLoginViewModel, bool> hasInternet, IObservedChange<UserReLoginViewModel,string> userName, IObservedChange<UserReLoginViewModel,string> password)
        {
	        return hasInternet.Value && 
	               !string.IsNullOrEmpty(userName.Value) && 
	               !string.IsNullOrEmpty(password.Value) && 
	               this._validationService.IsValidEmail(userName.Value.ToLowerInvariant()) && 
	               this._validationService.IsValidPassword(password.Value);
        }
        
        /// <summary>
        /// If the login call throws, the biometric offer and navigation are skipped and the error
        /// goes to the command handler.
        /// </summary>
        private async Task LoginAction()
        {
	        await this._userService.Features.Login.Execute(UserName.Text, Password.Text);
            // The offer appears only when the device supports biometrics and they are not yet in
            // use. Accepting stores the just-entered credentials through Configure.
            if (_userBiometric.CanUseBiometric && !_userBiometric.IsUsingBiometric)
            {
                var confirmed = await
                    InteractionExtensions.SafeHandle(UserInteraction, new InteractionConfiguration
                    {
                        InteractionType = InteractionType.Confirmation,
                        Title = "Biometric activation",
                        Message = "Do you want to activate your app for Biometric login?",
                        Cancel = Strings["Alert.NO"],
                        Ok = Strings["Alert.YES"]
                    });
                if (confirmed)
                {
                    await _userBiometric.Configure(true, UserName.Text, Password.Text);
                }
            }

            // ShowFingerprint is cleared only after navigation completes.
            await Navigator.ReLogged();
            ShowFingerprint = false;
        }
        private void SubscribeBio(EventHandler<bool> x)
        {
	        _userBiometric.Authenticated += x;
        }

        private void UnsubscribeBio(EventHandler<bool> x)
        {
	        _userBiometric.Authenticated -= x;
        }

        /// <summary>
        /// Signs in with the credentials the biometric service holds, using the same login feature
        /// as the password path.
        /// </summary>
        private async Task LoginBiometricAction()
        {
	        await _userService.Features.Login.Execute(_userBiometric.SecureUserName,
		        _userBiometric.SecurePassword);

	        await Navigator.ReLogged();
	        ShowFingerprint = false;
        }

        private void BiometricResultAction(EventPattern<bool> x)
        {
	        // A failed or cancelled biometric check falls back to the password form.
	        if (!x.EventArgs)
	        {
		        ShowLogin = true;
	        }
        }
    }
}
