/*
 * Confirms a completed registration and offers one LogIn command, which pushes the login screen
 * with the flag false. Failures go to the shared command exception handler.
 */
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserRegisteredViewModel : BaseViewModel, IViewModel
    {
        #region Commands

        public ReactiveCommand<Unit, Unit> LogIn { get; }

        #endregion

        public UserRegisteredViewModel()
        {
            LogIn = ReactiveCommand.CreateFromTask(() => Navigator.Push<UserLoginViewModel>(false));

            CommandExceptionHandler(LogIn);
        }
    }
}
