/*
 * Sets up the app's service locator. A fluent builder registers every service and feature under
 * its interface in Splat's mutable locator, and optional calls then swap in variant features or
 * supply configuration objects. Splat hands out the most recent registration for a type, so
 * BuildDefault must run first: any option call made after it takes the place of the default for
 * later resolves, while one made before it is overridden. Services are mostly lazy singletons
 * built on first resolve, features mostly plain registrations that build a fresh instance on every
 * resolve, and each method returns the same builder so calls chain.
 */
using System;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Features;
using Evvoto.Mobile.Core.Features.Feedback;
using Evvoto.Mobile.Core.Features.Start;
using Evvoto.Mobile.Core.Features.User;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Interfaces.Features.Start;
using Evvoto.Mobile.Core.Services;
using Evvoto.Mobile.Core.Services.Update;
using Evvoto.Mobile.Core.Services.User;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms;
using Evvoto.Mobile.JudoPay;
using ReactiveUI;
using Splat;

namespace Evvoto.Mobile.Builder
{
    /// <summary>
    /// Holds no state of its own: everything it does goes into the process-wide
    /// Locator.CurrentMutable, so two BuildApp instances write to the same registrations and the
    /// later call of a given method wins.
    /// </summary>
    public class BuildApp
    {
        /// <summary>
        /// Registers the baseline graph and returns this builder so option calls can follow.
        /// Calling it a second time adds a second set of default registrations, and these become
        /// the latest ones, hiding any option applied before that second call.
        /// </summary>
        public BuildApp BuildDefault()
        {
            //register all services.
            Locator.CurrentMutable.RegisterLazySingleton(() => new ChupacabraService(), typeof(IChupacabraService));
            // None of these lambdas run here; each runs when its interface is first resolved. So
            // the order of lines in this block says nothing about the order in which the services
            // are constructed.
            Locator.CurrentMutable.RegisterLazySingleton(() => new JudoWebService(), typeof(IJudoWebService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new PreferencesService(), typeof(IPreferencesService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new ConnectivityService(), typeof(IConnectivityService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new CacheService(), typeof(ICacheService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new UserBiometric(), typeof(IUserBiometric));
            Locator.CurrentMutable.RegisterLazySingleton(() => new UserService(), typeof(IUserService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new UserBalanceService(), typeof(IUserBalanceService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new AppService(), typeof(IAppService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new NavigationService(), typeof(INavigationService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new SettingsService(), typeof(ISettingsService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new ValidationService(), typeof(IValidationService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new LocationService(), typeof(ILocationService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new SiteService(), typeof(ISiteService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new TokenService(), typeof(ITokenService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new OffersService(), typeof(IOffersService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new CurrencyService(), typeof(ICurrencyService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new OrderService(), typeof(IOrderService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new PaymentService(), typeof(IPaymentService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new BasketService(), typeof(IBasketService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new UserAddressService(), typeof(IUserAddressService));
            // Unlike its neighbours this uses Register, not RegisterLazySingleton, so every
            // resolve of IRegisterService builds a new RegisterService and no instance is shared
            // between callers.
            Locator.CurrentMutable.Register(() => new RegisterService(), typeof(IRegisterService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new AppCenterService(), typeof(IAppCenterService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new JudoService(), typeof(IJudoService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new EvoucherService(), typeof(IEvoucherService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new PaymentEvoucherService(), typeof(IPaymentEvoucherService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new EvoucherAdminService(), typeof(IEvoucherAdminService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new PushNotificationService(), typeof(IPushNotificationService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new UpdateService(), typeof(IUpdateService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new ProductService(), typeof(IProductService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new UserLocationService(), typeof(IUserLocationService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new UserCostCodeService(), typeof(IUserCostCodeService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new UserContactMethodService(), typeof(IUserContactMethodService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new ConfigurationService(), typeof(IConfigurationService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new UserCityService(), typeof(IUserCityService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new AppReviewService(), typeof(IAppReviewService));

            //register all features.
            Locator.CurrentMutable.Register(() => new FeatureUserChangePassword(), typeof(IFeatureUserChangePassword));
            Locator.CurrentMutable.Register(() => new FeatureUserCleanTransactionHistory(), typeof(IFeatureUserCleanTransactionHistory));
            Locator.CurrentMutable.Register(() => new FeatureUserForgotPassword(), typeof(IFeatureUserForgotPassword));
            // Default login flow. LoginWithoutLocationAndSiteSelection and
            // LoginWithLocationAndSiteSelection both re-register IFeatureUserLogin; whichever of
            // them runs last after this method decides which class callers get.
            Locator.CurrentMutable.Register(() => new FeatureUserLoginWithLocationAndSiteSelection(), typeof(IFeatureUserLogin));
            Locator.CurrentMutable.Register(() => new FeatureUserRequestCode(), typeof(IFeatureUserRequestCode));
            Locator.CurrentMutable.Register(() => new FeatureUserRequestActivationCode(), typeof(IFeatureUserRequestActivationCode));
            Locator.CurrentMutable.Register(() => new FeaturesUserUpdate(), typeof(IFeaturesUserUpdate));
            // Default sign-up validation. Any of the four SignUpWith... methods below replaces it,
            // and if several are called only the last is resolved, so the variants replace one
            // another rather than combine.
            Locator.CurrentMutable.Register(() => new FeatureUserValidateSignUp(), typeof(IFeatureUserValidateSignUp));
            Locator.CurrentMutable.Register(() => new FeatureUserValidateAddress(), typeof(IFeatureUserValidateAddress));
            Locator.CurrentMutable.Register(() => new FeatureUserGetCostCodes(), typeof(IFeatureUserGetCostCodes));
            // Default for IFeatureUserGetGenders; HasUserGenderSelection registers
            // FeatureUserGetDefaultGenders over it.
            Locator.CurrentMutable.Register(() => new FeatureUserGetNoGenders(), typeof(IFeatureUserGetGenders));
            Locator.CurrentMutable.Register(() => new FeatureUserGetContactMethods(), typeof(IFeatureUserGetContactMethods));
            Locator.CurrentMutable.Register(() => new FeatureUserGetCities(), typeof(IFeatureUserGetCities));
            Locator.CurrentMutable.Register(() => new FeatureUserDeleteAccount(), typeof(IFeatureUserDeleteAccount));
            // The aggregate is a lazy singleton, but each of its properties resolves its feature
            // on every read, so a variant registered after its first resolve still reaches it.
            Locator.CurrentMutable.RegisterLazySingleton(() => new UserFeatures(), typeof(IUserFeatures));
            //Payment features
            Locator.CurrentMutable.Register(() => new FeatureDirectPaymentGetCards(), typeof(IFeaturePaymentGetCards));
            // Card features come in two sets: these direct-payment ones and the evoucher ones
            // further down, each set under its own interfaces so both can be resolved side by
            // side.
            Locator.CurrentMutable.Register(() => new FeatureDirectPaymentAddCard(), typeof(IFeaturePaymentAddCard));
            Locator.CurrentMutable.Register(() => new FeatureDirectPaymentSetDefaultCard(), typeof(IFeaturePaymentSetDefaultCard));
            Locator.CurrentMutable.Register(() => new FeatureDirectPaymentRemoveCard(), typeof(IFeaturePaymentRemoveCard));
            Locator.CurrentMutable.Register(() => new FeatureGetPaymentConfiguration(), typeof(IFeatureGetPaymentConfiguration));
            Locator.CurrentMutable.Register(() => new FeatureTopUp(), typeof(IFeatureTopUp));
            //user top up
            Locator.CurrentMutable.RegisterLazySingleton(() => new UserTopUpService(), typeof(IUserTopUpService));

            //basket features
            Locator.CurrentMutable.Register(() => new FeatureBasketLoad(), typeof(IFeatureBasketLoad));
            Locator.CurrentMutable.Register(() => new FeatureBasketAdd(), typeof(IFeatureBasketAdd));
            Locator.CurrentMutable.Register(() => new FeatureBasketRemove(), typeof(IFeatureBasketRemove));
            Locator.CurrentMutable.Register(() => new FeatureBasketGetPoints(), typeof(IFeatureBasketGetPoints));
            Locator.CurrentMutable.Register(() => new FeatureBasketClear(), typeof(IFeatureBasketClear));
            Locator.CurrentMutable.Register(() => new FeatureBasketConfirmOrder(), typeof(IFeatureBasketConfirmOrder));
            Locator.CurrentMutable.Register(() => new FeatureBasketConfirmMultipleOrders(), typeof(IFeatureBasketConfirmMultipleOrders));
            Locator.CurrentMutable.Register(() => new FeatureBasketPayFreeOrder(), typeof(IFeatureBasketPayFreeOrder));
            Locator.CurrentMutable.Register(() => new FeatureBasketPayPointsOrder(), typeof(IFeatureBasketPayPointsOrder));
            Locator.CurrentMutable.Register(() => new FeatureBasketPayBalanceOrder(), typeof(IFeatureBasketPayBalanceOrder));
            Locator.CurrentMutable.Register(() => new FeatureBasketPayCostCode(), typeof(IFeatureBasketPayCostCode));
            Locator.CurrentMutable.Register(() => new FeatureBasketMultiplePayFreeOrder(), typeof(IFeatureBasketMultiplePayFreeOrder));
            Locator.CurrentMutable.Register(() => new FeatureBasketMultiplePayPointsOrder(), typeof(IFeatureBasketMultiplePayPointsOrder));
            Locator.CurrentMutable.Register(() => new FeatureBasketMultiplePayBalanceOrder(), typeof(IFeatureBasketMultiplePayBalanceOrder));
            Locator.CurrentMutable.Register(() => new FeatureBasketSetPoints(), typeof(IFeatureBasketSetPoints));
            Locator.CurrentMutable.Register(() => new FeatureBasketGetPromotionEnquiry(), typeof(IFeatureBasketGetPromotionEnquiry));
            Locator.CurrentMutable.Register(() => new FeatureBasketVerify(), typeof(IFeatureBasketVerify));
            Locator.CurrentMutable.Register(() => new FeatureBasketVerifyMany(), typeof(IFeatureBasketVerifyMany));
            Locator.CurrentMutable.Register(() => new FeatureBasketIsTimeSlotAvailable(), typeof(IFeatureBasketIsTimeSlotAvailable));
            Locator.CurrentMutable.Register(() => new FeatureBasketFirsSlotAvailable(), typeof(IFeatureBasketFirsSlotAvailable));
            Locator.CurrentMutable.Register(() => new FeatureBasketPostPromotionTransaction(), typeof(IFeatureBasketPostPromotionTransaction));
            // This is a lazy singleton, like UserFeatures. Its properties also resolve the basket
            // features on every read, so none is fixed at its first resolve.
            Locator.CurrentMutable.RegisterLazySingleton(() => new BasketFeatures(), typeof(IBasketFeatures));


            //site features
            Locator.CurrentMutable.Register(() => new FeatureSiteGetAll(), typeof(IFeatureSiteGetAll));
            Locator.CurrentMutable.Register(() => new FeatureSiteGetCurrent(), typeof(IFeatureSiteGetCurrent));
            // Default for IFeatureSiteGetMenu. Five Use... methods below register other menu
            // classes under this same interface, and the last one called after BuildDefault is the
            // one resolved.
            Locator.CurrentMutable.Register(() => new FeatureSiteGetMenu(), typeof(IFeatureSiteGetMenu));
            Locator.CurrentMutable.Register(() => new FeatureSiteGetDeliveryOptions(), typeof(IFeatureSiteGetDeliveryOptions));
            Locator.CurrentMutable.Register(() => new FeatureSiteGetSlots(), typeof(IFeatureSiteGetSlots));
            Locator.CurrentMutable.Register(() => new FeatureSiteGetDeliveryLocations(), typeof(IFeatureSiteGetDeliveryLocations));
            Locator.CurrentMutable.Register(() => new FeatureSiteGetVatTypes(), typeof(IFeatureSiteGetVatTypes));
            Locator.CurrentMutable.Register(() => new FeatureSiteGetDisplayOpeningTimes(), typeof(IFeatureGetSiteDisplayTimes));
            // Named through Core.Features.Site because no using directive above imports that
            // namespace; Core here binds to Evvoto.Mobile.Core from the enclosing namespace.
            Locator.CurrentMutable.Register(() => new Core.Features.Site.FeatureSiteGetMenuCategoryTimes(), typeof(IFeatureSiteGetMenuCategoryTimes));
            
            //order features
            Locator.CurrentMutable.Register(() => new FeatureOrderGetMyOrders(), typeof(IFeatureOrderGetMyOrders));

            // offer features
            Locator.CurrentMutable.Register(() => new FeatureOfferGetMobileRewards(), typeof(IFeatureOfferGetMobileRewards));
            Locator.CurrentMutable.Register(() => new FeatureOfferGetRewardsByCard(), typeof(IFeatureOfferGetRewardsByCard));
            Locator.CurrentMutable.Register(() => new FeatureOfferGetActiveRewards(), typeof(IFeatureOfferGetActiveRewards));
            Locator.CurrentMutable.Register(() => new FeatureOfferGetOffersByLocation(), typeof(IFeatureOfferGetOffersByLocation));
            Locator.CurrentMutable.Register(() => new FeatureOfferGetAndFetchAll(), typeof(IFeatureOfferGetAndFetchAll));
            // Default offer filter; FilterOffersByLocationAndSite replaces it with the
            // location-and-site variant.
            Locator.CurrentMutable.Register(() => new FeatureOfferFilter(), typeof(IFeatureOfferFilter));
            Locator.CurrentMutable.Register(() => new FeatureOfferGetHomeOffer(), typeof(IFeatureOfferGetHomeOffer));


            // feedback features
            Locator.CurrentMutable.Register(() => new FeatureFeedbackGetTypes(), typeof(IFeatureFeedbackGetTypes));
            Locator.CurrentMutable.Register(() => new FeatureFeedbackSend(), typeof(IFeatureFeedbackSend));
            // A service registered with Register, so each resolve of IFeedbackService yields a new
            // FeedbackService rather than a shared one.
            Locator.CurrentMutable.Register(() => new FeedbackService(), typeof(IFeedbackService));

            // transaction history features
            Locator.CurrentMutable.Register(() => new FeatureUserGetTransactionHistory(), typeof(IFeatureUserGetTransactionHistory));
            // A lazy singleton among plain feature registrations: every
            // FeatureUserGetTransactionHistory instance resolved after the first sees the same
            // TransactionHistoryService.
            Locator.CurrentMutable.RegisterLazySingleton(() => new TransactionHistoryService(), typeof(ITransactionHistoryService));

            // evoucher features
            Locator.CurrentMutable.Register(() => new FeatureEvoucherGetAvailable(), typeof(IFeatureEvoucherGetAvailable));
            Locator.CurrentMutable.Register(() => new FeatureEvoucherNew(), typeof(IFeatureEvoucherNew));
            Locator.CurrentMutable.Register(() => new FeatureEvoucherCompleteTransaction(), typeof(IFeatureEvoucherCompleteTransaction));
            Locator.CurrentMutable.Register(() => new FeatureEvoucherMyEvouchers(), typeof(IFeatureEvoucherMyEvouchers));
            Locator.CurrentMutable.Register(() => new FeatureEvoucherMyEvouchersLoad(), typeof(IFeatureEvoucherMyEvouchersLoad));
            Locator.CurrentMutable.Register(() => new FeatureEvoucherMyEvouchersUpdate(), typeof(IFeatureEvoucherMyEvouchersUpdate));
            Locator.CurrentMutable.Register(() => new FeaturePaymentEvoucherGetCards(), typeof(IFeaturePaymentEvoucherGetCards));
            Locator.CurrentMutable.Register(() => new FeaturePaymentEvoucherAddCard(), typeof(IFeaturePaymentEvoucherAddCard));
            Locator.CurrentMutable.Register(() => new FeaturePaymentEvoucherSetDefaultCard(), typeof(IFeaturePaymentEvoucherSetDefaultCard));
            Locator.CurrentMutable.Register(() => new FeaturePaymentEvoucherRemoveCard(), typeof(IFeaturePaymentEvoucherRemoveCard));

            // evoucher admin features
            Locator.CurrentMutable.Register(() => new FeatureEvoucherAdminGetFiltered(), typeof(IFeatureEvoucherAdminGetFiltered));
            Locator.CurrentMutable.Register(() => new FeatureEvoucherAdminGetAll(), typeof(IFeatureEvoucherAdminGetAll));

            // start
            Locator.CurrentMutable.Register(() => new FeatureCheckAppVersion(), typeof(IFeatureCheckAppVersion));
            Locator.CurrentMutable.Register(() => new FeatureValidationRegexPattern(), typeof(IFeatureValidationRegexPattern));
            // Default tenant configuration feature; RestrictUserRegistrationDomains swaps in
            // FeatureGetTenantConfiguration under the same interface.
            Locator.CurrentMutable.Register(() => new FeatureGetEmptyTenantConfiguration(), typeof(IFeatureGetTenantConfiguration));
            Locator.CurrentMutable.Register(() => new FeatureGetAllowedDomains(), typeof(IFeatureGetAllowedDomains));

            // product
            Locator.CurrentMutable.Register(() => new FeatureProductAllergenInformation(), typeof(IFeatureProductAllergenInformation));
            Locator.CurrentMutable.Register(() => new FeatureProductNutritionInformation(), typeof(IFeatureProductNutritionalInformation));

            // site
            Locator.CurrentMutable.Register(() => new FeatureSiteAllergenInformation(), typeof(IFeatureSiteAllergenInformation));
            Locator.CurrentMutable.Register(() => new FeatureSiteNutritionInformation(), typeof(IFeatureSiteNutritionInformation));

            // favourites
            Locator.CurrentMutable.Register(() => new FeatureBasketAddFavourite(), typeof(IFeatureBasketAddFavourite));
            Locator.CurrentMutable.Register(() => new FeatureBasketGetFavourites(), typeof(IFeatureBasketGetFavourites));
            Locator.CurrentMutable.Register(() => new FeatureBasketRemoveFavourite(), typeof(IFeatureBasketRemoveFavourite));
            Locator.CurrentMutable.Register(() => new FeatureBasketUpdateFavourite(), typeof(IFeatureBasketUpdateFavourite));

            // User Address
            Locator.CurrentMutable.Register(() => new FeatureUserAddAddress(), typeof(IFeatureUserAddAddress));
            Locator.CurrentMutable.Register(() => new FeatureUserGetAddresses(), typeof(IFeatureUserGetAddresses));
            Locator.CurrentMutable.Register(() => new FeatureUserDeleteAddress(), typeof(IFeatureUserDeleteAddress));
            Locator.CurrentMutable.Register(() => new FeatureUserUpdateAddress(), typeof(IFeatureUserUpdateAddress));
            Locator.CurrentMutable.Register(() => new FeatureUserSetDefaultAddress(), typeof(IFeatureUserSetDefaultAddress));

            //FeatureSiteGetMenuCategoryByMenu
            Locator.CurrentMutable.Register(() => new FeatureSiteGetMenuCategoryByMenu(), typeof(IFeatureSiteGetMenuCategoryByMenu));

            // Returning the builder lets option methods be chained straight after the defaults,
            // which is also the order they need to take effect.
            return this;
        }

        /// <summary>
        /// Stores the caller's factory as the IAppConfig lazy singleton. The factory isn't called
        /// here; it runs once, on the first resolve of IAppConfig, and its result is then reused
        /// for every later resolve.
        /// </summary>
        public BuildApp Configuration(Func<object> appConfig)
        {
            Locator.CurrentMutable.RegisterLazySingleton(appConfig, typeof(IAppConfig));
            return this;
        }

        /// <summary>
        /// This and the next four methods each register a different menu class under
        /// IFeatureSiteGetMenu. They are alternatives: calling two of them leaves the later one in
        /// effect, and each must follow BuildDefault or the default FeatureSiteGetMenu wins.
        /// </summary>
        public BuildApp UsePreferredTimeCollection()
        {
            // Plain Register, like the default it replaces, so each resolve still builds a new
            // menu feature.
            Locator.CurrentMutable.Register(() => new FeatureSiteGetTimedMenu(), typeof(IFeatureSiteGetMenu));
            return this;
        }

        /// <summary>
        /// Replaces the menu feature with FeatureSiteGetFullMenuCategoryTimes; same ordering rule
        /// as the other menu options.
        /// </summary>
        public BuildApp UseFullMenuWithCategoryTimings()
        {
            Locator.CurrentMutable.Register(() => new FeatureSiteGetFullMenuCategoryTimes(), typeof(IFeatureSiteGetMenu));
            return this;
        }

        /// <summary>
        /// Replaces the menu feature with FeatureSiteGetFullMenuAndHideUnavailableCategoriesByDay.
        /// </summary>
        public BuildApp UseFullMenuWithHiddenCategoriesByDay()
        {
            Locator.CurrentMutable.Register(() => new FeatureSiteGetFullMenuAndHideUnavailableCategoriesByDay(), typeof(IFeatureSiteGetMenu));
            return this;
        }

        /// <summary>
        /// Replaces the menu feature with FeatureSiteGetMenuByOrderDate.
        /// </summary>
        public BuildApp UseDayMenuWithHiddenCategoriesByDay()
        {
            Locator.CurrentMutable.Register(() => new FeatureSiteGetMenuByOrderDate(), typeof(IFeatureSiteGetMenu));
            return this;
        }

        /// <summary>
        /// Replaces the menu feature with FeatureSiteGetFullCurrentMenu.
        /// </summary>
        public BuildApp UseFullMenuWithNoPreferredTimeSelection()
        {
            Locator.CurrentMutable.Register(() => new FeatureSiteGetFullCurrentMenu(), typeof(IFeatureSiteGetMenu));
            return this;
        }

        /// <summary>
        /// Same pattern as Configuration: the factory runs on the first resolve of
        /// IPaymentConfiguration and its result is reused afterwards.
        /// </summary>
        public BuildApp PaymentConfiguration(Func<object> configuration)
        {
            Locator.CurrentMutable.RegisterLazySingleton(configuration, typeof(IPaymentConfiguration));
            return this;
        }

        /// <summary>
        /// Kept separate from PaymentConfiguration so the evoucher card flow can be configured on
        /// its own under IPaymentEvoucherConfiguration.
        /// </summary>
        public BuildApp PaymentEvoucherConfiguration(Func<object> configuration)
        {
            Locator.CurrentMutable.RegisterLazySingleton(configuration, typeof(IPaymentEvoucherConfiguration));
            return this;
        }

        /// <summary>
        /// The service type is supplied by the caller rather than fixed, so the theming object is
        /// resolved under whatever Type is passed. A later call with the same Type replaces an
        /// earlier one for later resolves.
        /// </summary>
        public BuildApp JudoTheming(Func<object> implementation, Type configuration)
        {
            Locator.CurrentMutable.RegisterLazySingleton(implementation, configuration);

            return this;
        }

        /// <summary>
        /// Registers the caller's navigation configuration as a lazy singleton under
        /// INavigationLocalConfiguration; its factory runs on first resolve.
        /// </summary>
        public BuildApp Navigation(Func<object> navigation)
        {
            Locator.CurrentMutable.RegisterLazySingleton(navigation, typeof(INavigationLocalConfiguration));

            return this;
        }

        /// <summary>
        /// Registers the caller's object under IForbiddenCanBack as a lazy singleton, built once on
        /// first resolve.
        /// </summary>
        public BuildApp ForbiddenCanBack(Func<object> forbidden)
        {
            Locator.CurrentMutable.RegisterLazySingleton(forbidden, typeof(IForbiddenCanBack));

            return this;
        }

        /// <summary>
        /// Selects the login flow without location and site selection.
        /// </summary>
        public BuildApp LoginWithoutLocationAndSiteSelection()
        {
            // Registered as a lazy singleton, whereas the default login is a plain Register, so
            // after this call every resolve of IFeatureUserLogin returns the same instance.
            Locator.CurrentMutable.RegisterLazySingleton(() => new FeatureUserLoginWithoutSelection(), typeof(IFeatureUserLogin));
            return this;
        }

        /// <summary>
        /// Replaces the default gender feature with FeatureUserGetDefaultGenders.
        /// </summary>
        public BuildApp HasUserGenderSelection()
        {
            // Also a lazy singleton, unlike the default it replaces, so one instance is shared by
            // every consumer.
            Locator.CurrentMutable.RegisterLazySingleton(() => new FeatureUserGetDefaultGenders(), typeof(IFeatureUserGetGenders));
            return this;
        }

        /// <summary>
        /// Registers the same class BuildDefault already uses, but as a lazy singleton. It changes
        /// the result only when it runs after LoginWithoutLocationAndSiteSelection, or to make the
        /// login feature a shared instance.
        /// </summary>
        public BuildApp LoginWithLocationAndSiteSelection()
        {
            Locator.CurrentMutable.RegisterLazySingleton(() => new FeatureUserLoginWithLocationAndSiteSelection(), typeof(IFeatureUserLogin));
            return this;
        }

        /// <summary>
        /// First of four sign-up validation variants, all under IFeatureUserValidateSignUp; only
        /// the last one called after BuildDefault is resolved.
        /// </summary>
        public BuildApp SignUpWithoutTermsChecked()
        {
            Locator.CurrentMutable.Register(() => new FeatureUserValidateSignUpWithoutTermsChecked(), typeof(IFeatureUserValidateSignUp));
            return this;
        }

        /// <summary>
        /// Sign-up validation that covers extra details; replaces whichever validator was
        /// registered before it.
        /// </summary>
        public BuildApp SignUpWithExtraDetails()
        {
            Locator.CurrentMutable.Register(() => new FeatureUserValidateExtraDetailsSignUp(), typeof(IFeatureUserValidateSignUp));
            return this;
        }

        /// <summary>
        /// Sign-up validation variant with a required postcode.
        /// </summary>
        public BuildApp SignUpWithRequiredPostcode()
        {
            Locator.CurrentMutable.Register(() => new FeatureUserValidateSignUpPostcode(), typeof(IFeatureUserValidateSignUp));
            return this;
        }

        /// <summary>
        /// Sign-up validation variant with an age restriction; the method name is spelled as
        /// callers must use it.
        /// </summary>
        public BuildApp SignUpWithAgeRestiction()
        {
            Locator.CurrentMutable.Register(() => new FeatureUserValidateSignUpAgeRestricted(), typeof(IFeatureUserValidateSignUp));
            return this;
        }

        /// <summary>
        /// Swaps the offer filter for the location-and-site one; plain Register, so each resolve
        /// builds a new filter.
        /// </summary>
        public BuildApp FilterOffersByLocationAndSite()
        {
            Locator.CurrentMutable.Register(() => new FeatureOfferFilterByLocationAndSite(), typeof(IFeatureOfferFilter));
            return this;
        }

        /// <summary>
        /// Replaces the empty tenant configuration default with FeatureGetTenantConfiguration under
        /// the same interface.
        /// </summary>
        public BuildApp RestrictUserRegistrationDomains()
        {
            Locator.CurrentMutable.Register(() => new FeatureGetTenantConfiguration(), typeof(IFeatureGetTenantConfiguration));
            return this;
        }

        /// <summary>
        /// Unlike the other options, this registers view models under IViewFor&lt;&gt; of the
        /// PublicOurMenu and PublicProductDetail views. A new instance is built on each resolve.
        /// </summary>
        public BuildApp UseHardcodedMenu()
        {
            Locator.CurrentMutable.Register(() => new PublicOurMenuViewModel(), typeof(IViewFor<Core.XamarinForms.Views.PublicOurMenu>));
            Locator.CurrentMutable.Register(() => new PublicProductDetailViewModel(), typeof(IViewFor<Core.XamarinForms.Views.PublicProductDetail>));
            
            return this;
        }

    }
}
