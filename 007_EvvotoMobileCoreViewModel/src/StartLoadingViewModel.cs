using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;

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

        #endregion -> private Fields

        #region Commands

        public ReactiveCommand<Unit, Unit> Load { get; }
        public ReactiveCommand<Unit, Unit> GetConfig { get; }

        #endregion -> Commands
    }
}
