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
    /// Page stack of the app.
    /// </summary>
    public interface INavigationService
    {
        Task Init(Application application, Type homeView);

        Task Back(bool animated);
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
