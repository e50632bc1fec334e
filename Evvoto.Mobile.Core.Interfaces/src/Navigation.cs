using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.Interfaces
{
    /// <summary>
    /// View model of a screen; navigation pushes and removes screens by their view model.
    /// </summary>
    public interface IViewModel
    {
    }

    /// <summary>
    /// Page stack of the app: the operations the app's INavigationLocalConfiguration composes its
    /// screen flow from. A view model's page is the IViewFor&lt;view model type&gt; registered in Splat.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Remembers the application and the type of its home page; finishes at once.
        /// </summary>
        Task Init(Application application, Type homeView);

        /// <summary>
        /// Closes the top popup, else pops the current stack, else closes the top modal page.
        /// </summary>
        Task Back(bool animated);

        /// <summary>
        /// Closes popups and modal pages and makes the view model's page the root of a new
        /// navigation stack (MainPage = new NavigationPage(page)).
        /// </summary>
        Task SetRoot(IViewModel viewModel);

        /// <summary>
        /// Closes popups and modal pages and shows the home page (a new one unless it is already
        /// the main page), back at the root of its current tab; then selects the tab at tabIndex
        /// when one is given.
        /// </summary>
        Task ShowHome(int? tabIndex = null);

        /// <summary>
        /// Pushes the view model's page on the current stack (the top modal page's, else the home
        /// page's current tab, else the main navigation page), or shows it as a new modal page
        /// (in a NavigationPage of its own) when modal is true or there is no stack.
        /// </summary>
        Task Push(IViewModel viewModel, bool modal = false, bool animated = true);

        /// <summary>
        /// Shows the view model's page (a popup page) above everything else.
        /// </summary>
        Task PushPopup(IViewModel viewModel);

        /// <summary>
        /// Takes the pages of that view model type out of the current stack, below the page on top.
        /// </summary>
        void RemoveFromStack<TViewModel>() where TViewModel : IViewModel;
    }

    /// <summary>
    /// Screen flow of the app, given by the app project.
    /// </summary>
    public interface INavigationLocalConfiguration
    {
        Task Push<TViewModel>(bool modal = true) where TViewModel : IViewModel;

        Task Push(IViewModel viewModel, bool modal = true);

        void RemoveFromStack<TViewModel>() where TViewModel : IViewModel;

        Task Back();

        Task GoToHome();

        Task GoToHomeIndex(int index);

        Task GoToAutoLogout();

        Task LogOut();

        Task LoggedIn();

        Task ReLogged();

        Task FromLoginToSignUp();

        Task FromLoginToIntroduction();

        Task FromRegisterToRegistered();

        Task FromOnBoardingToNext();

        Task FromOptionsToUserDetails();

        Task FromUserDetailsToChangeAddress();

        Task FromAddressToAddAddress();

        Task FromAddressToUpdateAddress();

        Task FromDisclaimerToMenu();

        Task FromOurMenuToBasket();

        Task FromOurMenuToMyOrders();

        Task FromCheckoutToPay();

        Task FromCheckoutToMultipleOrderPay();

        Task FromCheckoutToPaidOrder();

        Task FromCheckoutToPaidMultipleOrder();

        Task FromCheckoutToClearBasket();

        Task FromPaidToMyOrder();

        Task FromOrderDetailToHome();

        Task FromTopUpToPay(int amount);

        Task FromTopUpToTabHome();

        Task FromIntermediateEvoucherToEvoucherAdminScan();

        Task OpenEvoucherPurchase();

        Task OpenEvoucherMyTickets();

        Task OpenEvoucherViewTrips();

        Task OpenEvoucherSummary();

        Task OpenEvoucherOrderPaid();

        Task OpenEvoucherQrCode();

        Task CloseEvoucherOrderPaid();

        Task CloseEvoucherQrCode();

        Task OpenDatabaseCache();
    }
}
