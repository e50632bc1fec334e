/*
 * Tab view models turn on navigation inside the shell when constructed.
 */
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.ViewModel {
    public class BaseTabViewModel : BaseUserViewModel {
        public BaseTabViewModel() : base() {
            NavigateInsideShell = true;
        }
    }
}
