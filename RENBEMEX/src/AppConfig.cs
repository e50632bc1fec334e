/*
 * Supplies the app's fixed settings through IAppConfig. The bootstrapper's builder chain creates
 * it from a factory, and InitResources then reads its API connection, channel, card type, push and
 * app center values to start the external services. Most members return a private constant, while
 * ApiUrl and ApiConnection first look for an environment variable. OffersFilter builds a per-offer
 * predicate from a location and site, and ValidateSigUp decides whether a sign-up form may be
 * submitted.
 */
namespace RENBEMEX
{
    using System;
    using System.Linq;

    using Evvoto.Mobile.Core;
    using Evvoto.Mobile.Core.Interfaces;
    using Evvoto.Mobile.Core.Models;
    using Evvoto.Mobile.Core.Models.Api;

    /// <summary>
    /// Fixed app configuration. Feature flags and endpoints are compile-time constants, so changing
    /// one means a new build.
    /// </summary>
    public class AppConfig : IAppConfig
    {
        private const bool _usingBuilding = true;

        private const bool _usingActiveDirectory = false;

        private const bool _enableTopUp = true;

        private const bool _enableOrdering = true;

        private const bool _enableBooking = false;

        private const bool _enableFacebook = false;

        private const bool _enableBuyOneGetOne = true;

        private const bool _enableTapPay = false;

        /// <summary>
        /// The bootstrapper's push setup checks only the OneSignal app id, not this flag, so
        /// turning this off alone does not stop OneSignal from initialising or prompting for
        /// permission.
        /// </summary>
        private const bool _receivePushNotifications = true;

        private const bool _canChangeLocation = true;

        private const bool _enableDirectPayment = true;

        private const bool _enableDirectPaymentForEvoucher = false;

        private const bool _enableForceUpdate = false;

        private const bool _enableDynamicJudoCredentials = false;

        private const bool _preferredTimeCollectionEnabled = true;

        private const string _termsAndConditions = "https://app.example/terms-and-conditions/";

        private const string _privacyPolicy = "https://app.example/terms-and-conditions/";

        private const string _support = "https://support.example/index.php/help/";

        private const string _iOSAppId = "";

        private const string _androidAppId = "";

        private const string _apiUrl = "https://api.example";

        private const string _apiConnection = "YOUR_API_CONNECTION";

        private const int _channelId = 18;

        private const int _cardTypeId = 2;

        private const string _socketConnectionUrl = "";

        private const string _oneSignal = "YOUR_ONESIGNAL_APP_ID";

        private const string _appCenterForAndroid = "YOUR_APPCENTER_ANDROID_SECRET";

        private const string _appCenterForiOS = "YOUR_APPCENTER_IOS_SECRET";


        #region Interface IAppConfig implementation.

        /// <summary>
        /// Each property below exposes its matching constant unless it reads an environment
        /// variable or returns a literal.
        /// </summary>
        public bool UsingBuilding => _usingBuilding;

        public bool UsingActiveDirectory => _usingActiveDirectory;

        public bool EnableTopUp => _enableTopUp;

        public bool EnableOrdering => _enableOrdering;

        public bool EnableBooking => _enableBooking;

        public bool EnableFacebook => _enableFacebook;

        public bool EnableBuyOneGetOne => _enableBuyOneGetOne;

        public bool EnableTapPay => _enableTapPay;

        public bool CanChangeLocation => _canChangeLocation;

        public bool EnableDirectPayment => _enableDirectPayment;

        public bool EnableDirectPaymentForEvoucher => _enableDirectPaymentForEvoucher;

        public bool EnableForceUpdate => _enableForceUpdate;

        /// <summary>
        /// An environment variable, when present, wins over the constant. ?? tests only for null,
        /// so a variable set to an empty string still replaces the constant. The variable is read
        /// on every access, not cached.
        /// </summary>
        public string ApiUrl => Environment.GetEnvironmentVariable("RENBEMEX_API_URL") ?? _apiUrl;

        /// <summary>
        /// Follows the same override rule as ApiUrl, under its own variable name.
        /// </summary>
        public string ApiConnection => Environment.GetEnvironmentVariable("RENBEMEX_API_CONNECTION") ?? _apiConnection;

        public int ChannelId => _channelId;

        public int CardTypeId => _cardTypeId;

        public bool ReceivePushNotifications => _receivePushNotifications;

        public string OneSignal => _oneSignal;

        public string AppCenterForAndroid => _appCenterForAndroid;

        public string AppCenterForiOS => _appCenterForiOS;

        public string TermAndConditions => _termsAndConditions;

        public string PrivacyPolicy => _privacyPolicy;

        public string Help => _support;

        public bool PreferredTimeCollectionEnabled => _preferredTimeCollectionEnabled;

        /// <summary>
        /// Fixed to false here, with no backing constant to change.
        /// </summary>
        public bool EnableGeoLocation => false;

        /// <summary>
        /// Like EnableGeoLocation, this is fixed in the property itself with no constant behind it.
        /// </summary>
        public bool DisplayUserFavourites => false;

        public string SocketConnectionUrl => _socketConnectionUrl;

        public string iOSAppId => _iOSAppId;

        public string AndroidAppId => _androidAppId;

        public bool EnableDynamicJudoCredentials => _enableDynamicJudoCredentials;

        #endregion

        #region Method(s).

        /// <summary>
        /// With no location, every offer passes. With one, an offer passes only when its Locations
        /// include that locationId; the siteId is ignored.
        /// </summary>
        public Func<Offer, bool> OffersFilter((ApiLocation, int siteId) values)
        {
            // Each call builds a new delegate that captures values, so it keeps the location given
            // here. For example, with a location whose locationId is 7, an offer whose Locations
            // are 3 and 7 passes, and one with only 3 is rejected.
            return values.Item1 == null
                ? new Func<Offer, bool>(offer => true)
                : new Func<Offer, bool>(offer => offer.Locations.Contains(values.Item1.locationId));
        }

        /// <summary>
        /// Sign-up is allowed only when both names are non-empty, all three entries are Valid and
        /// the terms are accepted. Names that are only whitespace still pass.
        /// </summary>
        public bool ValidateSigUp(string firstName, string surname, EntryValidation emailValidated, EntryValidation passwordValidated, EntryValidation confirmPasswordValidated, bool termsAccepted)
        {
            // The checks run left to right and stop at the first failure. With firstName "Ann", an
            // empty surname, and everything else Valid and accepted, the result is false before
            // any entry state is looked at.
            return !string.IsNullOrEmpty(firstName) && !string.IsNullOrEmpty(surname)
                   && emailValidated == EntryValidation.Valid
                   && passwordValidated == EntryValidation.Valid
                   && confirmPasswordValidated == EntryValidation.Valid
                   && termsAccepted;
        }

        #endregion
    }
}
