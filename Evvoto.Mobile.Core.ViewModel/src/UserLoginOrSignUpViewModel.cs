/*
 * Offers three commands that only navigate: to sign-up, to login, or from login to the
 * introduction, each registered with CommandExceptionHandler so navigation failures go through it.
 */
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserLoginOrSignUpViewModel : BaseViewModel, Interfaces.IViewModel
    {
        public ReactiveCommand<Unit, Unit> SignUp { get; }

        public ReactiveCommand<Unit, Unit> LogIn { get; }

        public ReactiveCommand<Unit, Unit> GoToIntroduction { get; }

        public UserLoginOrSignUpViewModel()
        {
            SignUp = ReactiveCommand.CreateFromTask(() => Navigator.Push<UserSignUpViewModel>(false));
            LogIn = ReactiveCommand.CreateFromTask(() => Navigator.Push<UserLoginViewModel>(false));
            GoToIntroduction = ReactiveCommand.CreateFromTask(ExecuteGoToIntroduction);

            CommandExceptionHandler(SignUp, LogIn, GoToIntroduction);
        }

        /// <summary>
        /// Wraps the navigator call in an async method so the command stays executing until the
        /// transition has been awaited.
        /// </summary>
        private async Task ExecuteGoToIntroduction()
        {
            await Navigator.FromLoginToIntroduction();
        }
    }
}
