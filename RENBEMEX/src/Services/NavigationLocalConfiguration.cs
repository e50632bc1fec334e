namespace RENBEMEX.Services
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;

    using Evvoto.Mobile.Core.Interfaces;
    using Evvoto.Mobile.Core.ViewModel;
    using Evvoto.Mobile.Core.ViewModel.Payments;
    using Evvoto.Mobile.JudoPay;

    using ReactiveUI;

    using Rg.Plugins.Popup.Services;

    using Splat;

    /// <summary>
    /// The app's screen flow: each step creates the view model of the screen its name says and
    /// shows it through the INavigationService. Screens of a flow are pushed on the current stack;
    /// the start screens become the root of a new stack; the home steps show the HomeView tabs.
    /// </summary>
    public class NavigationLocalConfiguration : INavigationLocalConfiguration
    {
        private static INavigationService Navigation => Locator.Current.GetService<INavigationService>();

        #region INavigationLocalConfiguration implementation.

        public Task Push<TViewModel>(bool modal = true) where TViewModel : IViewModel
        {
            return Navigation.Push(Create<TViewModel>(), modal);
        }

        public Task Push(IViewModel viewModel, bool modal = true)
        {
            return Navigation.Push(viewModel, modal);
        }

        public void RemoveFromStack<TViewModel>() where TViewModel : IViewModel
        {
            Navigation.RemoveFromStack<TViewModel>();
        }

        public Task Back()
        {
            return Navigation.Back(true);
        }

        public Task GoToHome()
        {
            return Navigation.ShowHome();
        }

        public Task GoToHomeIndex(int index)
        {
            return Navigation.ShowHome(index);
        }

        /// <summary>
        /// The session has ended: the re-login popup opens above the current screen, unless one is
        /// open already (the screen's loads fail together).
        /// </summary>
        public Task GoToAutoLogout()
        {
            return PopupNavigation.Instance.PopupStack.Any(p => p.BindingContext is UserReLoginViewModel)
                ? Task.CompletedTask
                : Navigation.PushPopup(new UserReLoginViewModel());
        }

        /// <summary>
        /// Closes the re-login popup; the balance is asked for again (as leaving the barcode page
        /// does), so the home tab under the popup reloads what failed.
        /// </summary>
        public Task ReLogged()
        {
            Locator.Current.GetService<IUserBalanceService>().ForceUpdate(true);
            return Navigation.Back(true);
        }

        public Task LogOut()
        {
            return Navigation.SetRoot(new StartViewModel());
        }

        public Task LoggedIn()
        {
            return Navigation.ShowHome();
        }

        public Task FromLoginToSignUp()
        {
            return Navigation.Push(new UserSignUpViewModel());
        }

        public Task FromLoginToIntroduction()
        {
            return Navigation.SetRoot(new StartOnBoardingViewModel());
        }

        public Task FromRegisterToRegistered()
        {
            return Navigation.Push(new UserRegisteredViewModel());
        }

        public Task FromOnBoardingToNext()
        {
            return Navigation.SetRoot(new UserLoginOrSignUpViewModel());
        }

        public Task FromOptionsToUserDetails()
        {
            return Navigation.Push(new UserDetailsViewModel());
        }

        public Task FromUserDetailsToChangeAddress()
        {
            return Navigation.Push(new UserAddressesViewModel());
        }

        public Task FromAddressToAddAddress()
        {
            return Navigation.Push(new UserAddAddressViewModel());
        }

        public Task FromAddressToUpdateAddress()
        {
            return Navigation.Push(new UserUpdateAddressViewModel());
        }

        public Task FromDisclaimerToMenu()
        {
            return Navigation.ShowHome(HomeView.OurMenuTab);
        }

        public Task FromOurMenuToBasket()
        {
            return Navigation.Push(new BasketViewModel());
        }

        /// <summary>
        /// The orders, pushed from the menu tab, or in place of the checkout's pages after orders were
        /// paid there; closing them goes back to the tabs.
        /// </summary>
        public async Task FromOurMenuToMyOrders()
        {
            await Navigation.Push(new YourOrdersViewModel());
            Navigation.RemoveFromStack<PaidMultipleOrderViewModel>();
            Navigation.RemoveFromStack<BaseCheckoutViewModel>();
        }

        /// <summary>
        /// The Judo web page paying the verified basket; its address asks the Judo web API for a
        /// payment session first.
        /// </summary>
        public async Task FromCheckoutToPay()
        {
            var url = await Locator.Current.GetService<IJudoService>().CreatePaymentUrl();
            await Navigation.Push(new JudoWebViewModel { Url = url });
        }

        /// <summary>
        /// The JudoPay payment page paying the verified orders' total with the default card.
        /// </summary>
        public async Task FromCheckoutToMultipleOrderPay()
        {
            var judo = await JudoHelper.GetForMultiplePay();
            var card = await JudoHelper.Pay();
            Locator.CurrentMutable.Register(() => new Pay(judo, card), typeof(IViewFor<PayViewModel>));
            await Navigation.Push(new PayViewModel());
        }

        public Task FromCheckoutToPaidOrder()
        {
            return Navigation.Push(new PaidOrderViewModel());
        }

        public Task FromCheckoutToPaidMultipleOrder()
        {
            return Navigation.Push(new PaidMultipleOrderViewModel());
        }

        /// <summary>
        /// Closes the checkout, back to the basket it was opened from, where the items are
        /// removed; the time the user picked stays in the basket service.
        /// </summary>
        public Task FromCheckoutToClearBasket()
        {
            return Navigation.Back(true);
        }

        /// <summary>
        /// The order just paid (the paid-order screen selects it in the order service, which the order
        /// detail reads) takes the place of the checkout's pages; closing it goes back to the tabs.
        /// </summary>
        public async Task FromPaidToMyOrder()
        {
            await Navigation.Push(new OrderDetailViewModel());
            Navigation.RemoveFromStack<PaidOrderViewModel>();
            Navigation.RemoveFromStack<BaseCheckoutViewModel>();
        }

        public Task FromOrderDetailToHome()
        {
            return Navigation.ShowHome();
        }

        /// <summary>
        /// The Judo web page topping the balance up by the amount; its address asks the Judo web
        /// API for a payment session first.
        /// </summary>
        public async Task FromTopUpToPay(int amount)
        {
            var url = await Locator.Current.GetService<IJudoService>().CreateTopUpUrl(amount);
            await Navigation.Push(new JudoWebViewModel { Url = url });
        }

        public Task FromTopUpToTabHome()
        {
            return Navigation.ShowHome(HomeView.LoyaltyTab);
        }

        public Task FromIntermediateEvoucherToEvoucherAdminScan()
        {
            return Navigation.Push(new EvoucherAdminViewModel());
        }

        public Task OpenEvoucherPurchase()
        {
            return Navigation.Push(new EvoucherPurchaseViewModel());
        }

        public Task OpenEvoucherMyTickets()
        {
            return Navigation.Push(new EvoucherMyTicketsViewModel());
        }

        public Task OpenEvoucherViewTrips()
        {
            return Navigation.Push(new EvoucherMyTripsViewModel());
        }

        public Task OpenEvoucherSummary()
        {
            return Navigation.Push(new EvoucherSummaryViewModel());
        }

        public Task OpenEvoucherOrderPaid()
        {
            return Navigation.Push(new EvoucherOrderPaidViewModel(), true);
        }

        public Task OpenEvoucherQrCode()
        {
            return Navigation.Push(new EvoucherQrCodeViewModel(), true);
        }

        public Task CloseEvoucherOrderPaid()
        {
            return Navigation.Back(true);
        }

        public Task CloseEvoucherQrCode()
        {
            return Navigation.Back(true);
        }

        /// <summary>
        /// No screen of the code shows the e-voucher database cache: nothing opens.
        /// </summary>
        public Task OpenDatabaseCache()
        {
            return Task.CompletedTask;
        }

        #endregion

        /// <summary>
        /// A view model as its callers make one: its constructor's arguments are optional
        /// services, taken from Splat when left out.
        /// </summary>
        private static TViewModel Create<TViewModel>() where TViewModel : IViewModel
        {
            return (TViewModel)Activator.CreateInstance(
                typeof(TViewModel),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance | BindingFlags.OptionalParamBinding,
                null,
                Array.Empty<object>(),
                null);
        }
    }
}
