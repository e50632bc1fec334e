using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// Holds the user and validation services and exposes the Load and GetConfig commands used
    /// during start-up loading.
    /// </summary>
    public class StartLoadingViewModel : BaseViewModel, Interfaces.IViewModel
    {
        #region private Fields

        private readonly IUserService _userService;
        private readonly IValidationService _validationService;
        private readonly ITokenService _tokenService;

        #endregion -> private Fields

        public StartLoadingViewModel(IUserService userService = null, IValidationService validationService = null, ITokenService tokenService = null)
        {
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            _validationService = validationService ?? Locator.Current.GetService<IValidationService>();
            _tokenService = tokenService ?? Locator.Current.GetService<ITokenService>();

            GetConfig = ReactiveCommand.CreateFromTask(async () => { await _validationService.Init(); });
            Load = ReactiveCommand.CreateFromTask(LoadExecute);

            CommandExceptionHandler(GetConfig, Load);
        }

        /// <summary>
        /// Fetches the configuration, then sends a logged-in user (an id, and its token cached)
        /// home, a user who has logged in before to login or sign-up, and a new one to the start
        /// screens. A user who logged out has no id (-1), whatever token the cache still holds.
        /// When the app enables the force update and the backend requires a newer build, it goes to
        /// the force update screen instead; the configuration is read here, once a caller's is in place.
        /// </summary>
        private async Task LoadExecute()
        {
            await GetConfig.Execute();

            if (Locator.Current.GetService<IAppConfig>().EnableForceUpdate && await Locator.Current.GetService<IUpdateService>().ForcedUpdateRequired())
                await Navigator.Push<StartForceUpdateViewModel>();
            else if (_userService.UserId != -1 && await _tokenService.Init())
                await Navigator.LoggedIn();
            else if (_userService.OnBoardingDone)
                await Navigator.FromOnBoardingToNext();
            else
                await Navigator.LogOut();
        }

        #region Commands

        public ReactiveCommand<Unit, Unit> Load { get; }
        public ReactiveCommand<Unit, Unit> GetConfig { get; }

        #endregion -> Commands
    }
}
