/*
 * Base for view models that act for the current user. It holds a user service and a top-up
 * service, each taken from the constructor or from Splat's Locator, and two reactive flags,
 * NavigateInsideShell and ReadyToGoBack.
 */
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel {
    public class BaseUserViewModel : BaseViewModel, IViewModel {
        protected IUserService UserService;
        protected IUserTopUpService UserTopUpService;

        [Reactive] public bool NavigateInsideShell { get; set; }
        [Reactive] public bool ReadyToGoBack { get; set; }

        public BaseUserViewModel(IUserService userService = null, IUserTopUpService userTopUpService = null):base() {
            UserService = userService ?? Locator.Current.GetService<IUserService>();
            UserTopUpService = userTopUpService ?? Locator.Current.GetService<IUserTopUpService>();
        }
    }
}
