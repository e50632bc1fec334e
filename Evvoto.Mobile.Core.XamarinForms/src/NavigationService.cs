using System;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms
{
    /// <summary>
    /// The app's page stack, driven by the app's INavigationLocalConfiguration. It reads the
    /// application's MainPage each time (the app may set it itself), and runs every change on the
    /// main thread: at once when called there, else handed to Device.BeginInvokeOnMainThread.
    /// Modal pages are wrapped in a NavigationPage, so that they can push pages of their own.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private Application _application;
        private Type _homeView;

        private Page MainPage => _application?.MainPage ?? throw new InvalidOperationException("NavigationService.Init has not been called.");

        #region INavigationService implementation.

        /// <summary>
        /// Only remembers its arguments: the app waits on it on the main thread.
        /// </summary>
        public Task Init(Application application, Type homeView)
        {
            if (homeView != null && !typeof(Page).IsAssignableFrom(homeView))
            {
                throw new ArgumentException($"{homeView.Name} is not a page.", nameof(homeView));
            }

            _application = application ?? throw new ArgumentNullException(nameof(application));
            _homeView = homeView;
            return Task.CompletedTask;
        }

        public Task Back(bool animated)
        {
            return OnMainThread(async () =>
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAsync(animated);
                    return;
                }

                var navigation = CurrentStack();
                if (navigation != null && navigation.NavigationStack.Count > 1)
                {
                    await navigation.PopAsync(animated);
                }
                else if (MainPage.Navigation.ModalStack.Count > 0)
                {
                    await MainPage.Navigation.PopModalAsync(animated);
                }
            });
        }

        public Task SetRoot(IViewModel viewModel)
        {
            return OnMainThread(async () =>
            {
                var page = viewModel.GetView();
                await CloseAbove();
                _application.MainPage = new NavigationPage(page);
            });
        }

        public Task ShowHome(int? tabIndex = null)
        {
            return OnMainThread(async () =>
            {
                if (_homeView == null)
                {
                    throw new InvalidOperationException("No home page was given to NavigationService.Init.");
                }

                await CloseAbove();
                if (_homeView.IsInstanceOfType(MainPage))
                {
                    await PopToRoot();
                }
                else
                {
                    _application.MainPage = (Page)Activator.CreateInstance(_homeView);
                }

                if (tabIndex.HasValue && MainPage is Shell shell && shell.CurrentItem != null)
                {
                    shell.CurrentItem.CurrentItem = shell.CurrentItem.Items[tabIndex.Value];
                    await PopToRoot();
                }
            });
        }

        public Task Push(IViewModel viewModel, bool modal = false, bool animated = true)
        {
            return OnMainThread(() =>
            {
                var page = viewModel.GetView();
                var navigation = modal ? null : CurrentStack();
                return navigation != null
                    ? navigation.PushAsync(page, animated)
                    : MainPage.Navigation.PushModalAsync(new NavigationPage(page), animated);
            });
        }

        public Task PushPopup(IViewModel viewModel)
        {
            return OnMainThread(() =>
            {
                if (!(viewModel.GetView() is PopupPage popup))
                {
                    throw new InvalidOperationException($"The view of {viewModel.GetType().Name} is not a popup page.");
                }

                return PopupNavigation.Instance.PushAsync(popup);
            });
        }

        public void RemoveFromStack<TViewModel>() where TViewModel : IViewModel
        {
            void Remove()
            {
                var navigation = CurrentStack();
                if (navigation == null)
                {
                    return;
                }

                // The page on top stays: callers take out the screens they leave behind it.
                var top = navigation.NavigationStack.LastOrDefault();
                foreach (var page in navigation.NavigationStack.Where(p => p != top && p?.BindingContext is TViewModel).ToList())
                {
                    navigation.RemovePage(page);
                }
            }

            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(Remove);
            }
            else
            {
                Remove();
            }
        }

        #endregion

        /// <summary>
        /// The stack a push goes to: the top modal page's, else the home page's current tab, else
        /// the main navigation page; null when there is none (a lone start page).
        /// </summary>
        private INavigation CurrentStack()
        {
            switch (MainPage.Navigation.ModalStack.LastOrDefault() ?? MainPage)
            {
                case NavigationPage navigationPage:
                    return navigationPage.Navigation;
                case Shell shell when shell.CurrentItem?.CurrentItem != null:
                    return shell.Navigation;
                default:
                    return null;
            }
        }

        private async Task PopToRoot()
        {
            var navigation = CurrentStack();
            if (navigation != null && navigation.NavigationStack.Count > 1)
            {
                await navigation.PopToRootAsync(false);
            }
        }

        /// <summary>
        /// Closes every popup and modal page, before the main page changes.
        /// </summary>
        private async Task CloseAbove()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync(false);
            }

            while (MainPage.Navigation.ModalStack.Count > 0)
            {
                await MainPage.Navigation.PopModalAsync(false);
            }
        }

        private static Task OnMainThread(Func<Task> action)
        {
            return Device.IsInvokeRequired ? Device.InvokeOnMainThreadAsync(action) : action();
        }
    }
}
