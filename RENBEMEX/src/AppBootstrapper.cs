/*
 * Starts the app: a BuildApp chain takes factories for the app's configuration, navigation,
 * back-navigation, payment and Judo theming objects, and picks the login, menu and offer-filter
 * behaviours. InitResources, InitViews and InitConfiguration then run against the Splat Locator.
 * InitResources resolves IAppConfig and IPaymentConfiguration from Locator and passes their values
 * to the API, payment, App Center and OneSignal services, so it runs after the builder chain.
 * GetMainPage then hands back the first page, built from StartLoadingViewModel.
 */
namespace RENBEMEX
{
    using System.Reflection;

    using Evvoto.Mobile.Builder;
    using Evvoto.Mobile.Core.Interfaces;
    using Evvoto.Mobile.Core.ViewModel;
    using Evvoto.Mobile.Core.XamarinForms;
    using Evvoto.Mobile.JudoPay;

    using RENBEMEX.Services;
    using RENBEMEX.ViewModels;
    using RENBEMEX.Views;

    using global::Xamarin.Essentials;
    using global::Xamarin.Forms;

    using I18NPortable;

    using OneSignalSDK.Xamarin;

    using ReactiveUI;

    using Splat;

    public class AppBootstrapper
    {
        #region Constructor(s).

        /// <summary>
        /// All setup happens here, so one instance is constructed before GetMainPage is called or
        /// any view is resolved for a view model.
        /// </summary>
        public AppBootstrapper()
        {
            new BuildApp()
                .BuildDefault()
                .Configuration(() => new AppConfig())
                .Navigation(() => new NavigationLocalConfiguration())
                .ForbiddenCanBack(() => new ForbiddenCanBack())
                .PaymentConfiguration(() => new PaymentConfiguration())
                .JudoTheming(() => new JudoTheming(), typeof(IJudoTheming))
                .LoginWithoutLocationAndSiteSelection()
                .UseFullMenuWithHiddenCategoriesByDay()
                .FilterOffersByLocationAndSite();

            this.InitResources();
            this.InitViews();
            this.InitConfiguration();

            // VersionTracking.Track records the running version in Xamarin.Essentials' version
            // history; it runs after InitResources, which has already read
            // VersionTracking.CurrentVersion.
            VersionTracking.Track();
        }

        #endregion

        /// <summary>
        /// StartLoading is the view InitViews registers for StartLoadingViewModel, so this is meant
        /// to be called after the constructor has run.
        /// </summary>
        public Page GetMainPage()
        {
            return new StartLoadingViewModel().GetView();
        }

        #region Method(s).

        private void InitResources()
        {
            // Loads the locales embedded in this assembly; a key with no translation shows up
            // marked with "*", and "en" is used when the device locale has no match.
            I18N.Current.SetNotFoundSymbol("*").SetFallbackLocale("en").Init(this.GetType().GetTypeInfo().Assembly);

            var appConfig = Locator.Current.GetService<IAppConfig>();
            var paymentConfiguration = Locator.Current.GetService<IPaymentConfiguration>();

            Locator.Current.GetService<Evvoto.Chupacabra.IChupacabraService>().Init(appConfig.ApiConnection, appConfig.ChannelId.ToString(), appConfig.CardTypeId.ToString(), appConfig.ApiUrl, null);
            Locator.Current.GetService<IJudoWebService>().Init(paymentConfiguration.WebUrl);
            Locator.Current.GetService<IAppCenterService>().Init(DeviceInfo.Name, DeviceInfo.VersionString, VersionTracking.CurrentVersion, appConfig.AppCenterForAndroid, appConfig.AppCenterForiOS);

            // Push notifications are set up only when a OneSignal key is configured; with an empty
            // or null key, OneSignal is never initialized and the user is never asked for
            // permission.
            if (!string.IsNullOrEmpty(appConfig.OneSignal))
            {
                OneSignal.Default.Initialize(appConfig.OneSignal);
                OneSignal.Default.PromptForPushNotificationsWithUserResponse();
            }
        }

        /// <summary>
        /// Maps each view model to the view that shows it by registering a factory under
        /// IViewFor&lt;TViewModel&gt;, the type ReactiveUI's view lookup asks Locator for. Splat
        /// calls the factory on each resolve, so every navigation gets a fresh page. Registering
        /// the same service type again would make the later factory the one GetService returns.
        /// </summary>
        private void InitViews()
        {
            //StartLoadingViewModel
            Locator.CurrentMutable.Register(() => new StartLoading(), typeof(IViewFor<StartLoadingViewModel>));

            //StartViewModel
            Locator.CurrentMutable.Register(() => new Start(), typeof(IViewFor<StartViewModel>));
            Locator.CurrentMutable.Register(() => new StartOnBoarding(), typeof(IViewFor<StartOnBoardingViewModel>));


            //UserLoginOrSignUpViewModel
            Locator.CurrentMutable.Register(() => new UserLoginOrSignUp(), typeof(IViewFor<UserLoginOrSignUpViewModel>));
            Locator.CurrentMutable.Register(() => new UserSignUp(), typeof(IViewFor<UserSignUpViewModel>));

            Locator.CurrentMutable.Register(() => new UserForgotPassword(), typeof(IViewFor<UserForgotPasswordViewModel>));
            Locator.CurrentMutable.Register(() => new UserRegistered(), typeof(IViewFor<UserRegisteredViewModel>));
            Locator.CurrentMutable.Register(() => new UserLogin(), typeof(IViewFor<UserLoginViewModel>));
            Locator.CurrentMutable.Register(() => new UserReLogin(), typeof(IViewFor<UserReLoginViewModel>));
            Locator.CurrentMutable.Register(() => new UserOptions(), typeof(IViewFor<UserOptionsViewModel>));
            Locator.CurrentMutable.Register(() => new LoyaltyUserBarcode(), typeof(IViewFor<LoyaltyUserBarcodeViewModel>));
            Locator.CurrentMutable.Register(() => new ProductDetail(), typeof(IViewFor<ProductDetailViewModel>));
            Locator.CurrentMutable.Register(() => new TransactionHistory(), typeof(IViewFor<TransactionHistoryViewModel>));
            Locator.CurrentMutable.Register(() => new YourOrders(), typeof(IViewFor<YourOrdersViewModel>));
            Locator.CurrentMutable.Register(() => new OrderDetail(), typeof(IViewFor<OrderDetailViewModel>));
            Locator.CurrentMutable.Register(() => new Evvoto.Mobile.Core.XamarinForms.Views.Web(), typeof(IViewFor<WebViewModel>));
            Locator.CurrentMutable.Register(() => new UserDetails(), typeof(IViewFor<UserDetailsViewModel>));
            Locator.CurrentMutable.Register(() => new UserChangePassword(), typeof(IViewFor<UserChangePasswordViewModel>));
            Locator.CurrentMutable.Register(() => new UserPayments(), typeof(IViewFor<UserPaymentsViewModel>));
            Locator.CurrentMutable.Register(() => new Basket(), typeof(IViewFor<BasketViewModel>));
            Locator.CurrentMutable.Register(() => new CheckoutCollection(), typeof(IViewFor<CheckoutCollectionViewModel>));
            Locator.CurrentMutable.Register(() => new CheckoutTable(), typeof(IViewFor<CheckoutTableViewModel>));
            Locator.CurrentMutable.Register(() => new PaidOrder(), typeof(IViewFor<PaidOrderViewModel>));
            Locator.CurrentMutable.Register(() => new CheckoutDelivery(), typeof(IViewFor<CheckoutDeliveryViewModel>));
            Locator.CurrentMutable.Register(() => new CheckoutRoom(), typeof(IViewFor<CheckoutRoomViewModel>));
            Locator.CurrentMutable.Register(() => new PaidMultipleOrder(), typeof(IViewFor<PaidMultipleOrderViewModel>));
            // The tab view models are registered under their own types, not as views, so resolving
            // one from Locator builds a new view model each time.
            Locator.CurrentMutable.Register(() => new TabLoyaltyViewModel(), typeof(TabLoyaltyViewModel));
            Locator.CurrentMutable.Register(() => new TabOffersViewModel(), typeof(TabOffersViewModel));
            Locator.CurrentMutable.Register(() => new TabOurMenuPreferredTimeMultiSelectorViewModel(), typeof(TabOurMenuPreferredTimeMultiSelectorViewModel));
            Locator.CurrentMutable.Register(() => new OrderStepper(), typeof(IViewFor<OrderStepperViewModel>));
            Locator.CurrentMutable.Register(() => new LocationSelector(), typeof(IViewFor<LocationSelectorViewModel>));
            Locator.CurrentMutable.Register(() => new TabServicesViewModel(), typeof(TabServicesViewModel));
            Locator.CurrentMutable.Register(() => new Evvoto.Mobile.Core.XamarinForms.Views.JudoWeb(), typeof(IViewFor<JudoWebViewModel>));
            // SendFeedbackViewModel is shown by the UserFeedback page.
            Locator.CurrentMutable.Register(() => new UserFeedback(), typeof(IViewFor<SendFeedbackViewModel>));
        }

        /// <summary>
        /// Hands the app service this assembly and the app's private data folder from
        /// Xamarin.Essentials.
        /// </summary>
        private void InitConfiguration()
        {
            Locator.Current.GetService<IAppService>().SetCurrentApp(this.GetType().Assembly);
            Locator.Current.GetService<IAppService>().SetDataDirectory(FileSystem.AppDataDirectory);
        }

        #endregion
    }
}
