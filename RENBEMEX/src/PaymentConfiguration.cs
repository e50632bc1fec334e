/*
 * Supplies JudoPay settings through IPaymentConfiguration. The builder creates it from a factory,
 * and InitResources passes WebUrl to the Judo web service. MerchantId, EnvironmentUrl, Gateway,
 * JudoWebUrl and WebUrl each return an environment variable when it is set and the constant
 * otherwise. The other members return constants or literals.
 */
namespace RENBEMEX
{
    using Evvoto.Mobile.Core.Interfaces;

    /// <summary>
    /// JudoPay endpoints, merchant settings and top-up limits.
    /// </summary>
    public class PaymentConfiguration : IPaymentConfiguration
    {
        private const bool _isLive = true;

        private const string _merchantId = "YOUR_JUDO_MERCHANT_ID";

        private const string _environmentUrl = "https://gw1.judopay.com/";

        private const string _webUrl = "https://api.judopay.com/";

        private const string _judoWebUrl = "https://payments.example/DoPayment?r=";

        /// <summary>
        /// Top-up amounts range from 0 to 50 in steps of 5, which gives 11 values: 0, 5, …, 50. The
        /// default of 0 is the lowest of these.
        /// </summary>
        private const int _minimumTopUpAmount = 0;

        private const int _maximumTopUpAmount = 50;

        private const int _topUpInterval = 5;

        private const int _defaultTopUpAmount = 0;

        private const string _gateway = "YOUR_JUDO_GATEWAY";

        public bool IsLive => _isLive;

        /// <summary>
        /// A variable set to an empty string still overrides the constant, since ?? replaces only
        /// null.
        /// </summary>
        public string MerchantId => System.Environment.GetEnvironmentVariable("RENBEMEX_JUDO_MERCHANT_ID") ?? _merchantId;

        public string EnvironmentUrl => System.Environment.GetEnvironmentVariable("RENBEMEX_JUDO_ENVIRONMENT_URL") ?? _environmentUrl;

        public string Gateway => System.Environment.GetEnvironmentVariable("RENBEMEX_JUDO_GATEWAY") ?? _gateway;

        public string ApplePayMerchantIdentifier => "";

        public int MinimumTopUpAmount => _minimumTopUpAmount;

        public int MaximumTopUpAmount => _maximumTopUpAmount;

        public int TopUpInterval => _topUpInterval;

        public int DefaultTopUpAmount => _defaultTopUpAmount;

        public string JudoWebUrl => System.Environment.GetEnvironmentVariable("RENBEMEX_JUDO_PAGE_URL") ?? _judoWebUrl;

        /// <summary>
        /// InitResources reads this once at startup, so setting the variable after launch does not
        /// reach the Judo web service.
        /// </summary>
        public string WebUrl => System.Environment.GetEnvironmentVariable("RENBEMEX_JUDO_WEB_URL") ?? _webUrl;
    }
}
