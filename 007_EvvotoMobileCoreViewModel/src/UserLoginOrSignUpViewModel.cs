using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;

namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// Entry screen that offers the choice between signing up and logging in, with a way back to
    /// the introduction.
    /// </summary>
    public class UserLoginOrSignUpViewModel : BaseViewModel, Interfaces.IViewModel
    {
        public ReactiveCommand<Unit, Unit> SignUp { get; }

        public ReactiveCommand<Unit, Unit> LogIn { get; }

        public ReactiveCommand<Unit, Unit> GoToIntroduction { get; }

        private async Task ExecuteGoToIntroduction()
        {
            await Navigator.FromLoginToIntroduction();
        }
    }
}
