/*
 * Builds links to a card payment web page, each an encrypted query appended to the configured base
 * URL. Every public method gets settings from JudoHelper, opens a payment session through the web
 * service with the token from the CancellationToken inherited from the base class, and reads the
 * session reference from the JSON response. That reference, the settings and, except for
 * pre-authorisation, the default saved card are serialised into a PaymentQueryRequest. The JSON is
 * encrypted with a key from the environment or the live/test choice.
 */
using System.Threading.Tasks;
using Evvoto.Mobile.JudoPay;
using JudoDotNetXamarin;
using Evvoto.Mobile.Core.Interfaces;
using Newtonsoft.Json;
using Evvoto.Mobile.Core.Models;
using Splat;
using System;
using Evvoto.Mobile.Core.Services.Base;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Enums;

namespace Evvoto.Mobile.Core.Services
{
    /// <summary>
    /// Builds encrypted links for the card payment web page: pre-authorisation, payment, top-up and
    /// e-voucher payment.
    /// </summary>
    public class JudoService : CancellableService, IJudoService
    {
        /// <summary>
        /// Each dependency is either passed in or resolved from Splat once, in the constructor.
        /// </summary>
        private readonly IJudoWebService _judoWebService;
        private readonly IUserService _userService;
        private readonly IPaymentService _paymentService;
        private readonly IPaymentEvoucherService _paymentEvoucherService;
        private readonly IPaymentConfiguration _paymentConfiguration;

        /// <summary>
        /// Arguments left null are looked up in Splat's current locator here, so a registration
        /// made after construction is not seen by this instance.
        /// </summary>
        public JudoService(
            IJudoWebService judoWebService = null,
            IUserService userService = null,
            IPaymentService paymentService = null,
            IPaymentConfiguration paymentConfiguration = null,
            IPaymentEvoucherService paymentEvoucherService = null)
        {
            _judoWebService = judoWebService ?? Locator.Current.GetService<IJudoWebService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            _paymentService = paymentService ?? Locator.Current.GetService<IPaymentService>();
            _paymentConfiguration = paymentConfiguration ?? Locator.Current.GetService<IPaymentConfiguration>();
            _paymentEvoucherService =
                paymentEvoucherService ?? Locator.Current.GetService<IPaymentEvoucherService>();
        }


        /// <summary>
        /// Builds a pre-authorisation link using either the e-voucher payment settings or the
        /// standard ones.
        /// </summary>
        public async Task<string> CreatePreAuthUrl(bool isEvoucher = false)
        {
            // Which settings object drives the session depends on isEvoucher; the rest of the
            // method is the same for both.
            Judo judo;

            if (isEvoucher)
            {
                // The e-voucher settings come from a call made without await, unlike the standard
                // settings.
                judo = JudoHelper.GetEvoucher();
            }
            else
            {
                judo = await JudoHelper.Get();
            }

            // The standard settings are always fetched, because their payment reference is used
            // when the chosen one has none.
            var judo2 = await JudoHelper.Get();
            // The consumer reference falls back in order: the settings' own, then the user
            // service's, then a new GUID. If both are blank, each call makes a different GUID. The
            // payment reference only falls back when it is null, not when it is empty. Dashes are
            // stripped from JudoId, so "100-200-300" is sent as "100200300".
            var session = new PaymentSession
            {
                YourConsumerReference = !string.IsNullOrWhiteSpace(judo.ConsumerReference) ? judo.ConsumerReference :
                    !string.IsNullOrWhiteSpace(_userService.ConsumerReference) ? _userService.ConsumerReference : Guid.NewGuid().ToString(),
                YourPaymentReference = judo.PaymentReference ?? judo2.PaymentReference,
                Amount = judo.Amount,
                JudoId = judo.JudoId.Replace("-", ""),
                Currency = judo.Currency
            };

            // The session reference returned here links the encrypted query to the session just
            // created.
            var token = JsonConvert.DeserializeObject<PaymentSessionResponse>(await _judoWebService.CreatePaymentSession(session, CancellationToken.Token));
            // Amount, currency and both references are copied from the session, so the encrypted
            // query describes the same payment as the session just opened.
            var json = JsonConvert.SerializeObject(new PaymentQueryRequest
            {
                OperationType = OperationType.PreAuthorization,
                JudoDetails = new JudoQueryDetails
                {
                    ApiToken = judo.Token,
                    JudoId = judo.JudoId.Replace("-", "")
                },
                PaymentDetails = new PaymentQueryDetails
                {
                    PaymentSession = token.Reference,
                    Amount = session.Amount,
                    Currency = session.Currency,
                    YourConsumerReference = session.YourConsumerReference,
                    YourPaymentReference = session.YourPaymentReference
                }
            });
            // The environment variable wins whenever it is set, even to an empty string, because
            // ?? tests only for null. Otherwise IsLive picks between the two configured keys.
            var key = Environment.GetEnvironmentVariable("RENBEMEX_JUDO_QUERY_KEY") ?? (_paymentConfiguration.IsLive ? "<LIVE_ENCRYPTION_KEY>" : "<TEST_ENCRYPTION_KEY>");
            // The link is the configured base URL followed by the encrypted JSON query.
            return _paymentConfiguration.JudoWebUrl + json.Encrypt(key);
        }

        /// <summary>
        /// Payment link using the default saved card; its token, consumer token and receipt go into
        /// the query.
        /// </summary>
        public async Task<string> CreatePaymentUrl()
        {
            // These pay settings supply the amount, references and token for both the session and
            // the query.
            Judo judo = await JudoHelper.GetForPay();
            var session = new PaymentSession
            {
                YourConsumerReference = judo.ConsumerReference,
                YourPaymentReference = judo.PaymentReference,
                Amount = judo.Amount,
                JudoId = judo.JudoId.Replace("-", ""),
                Currency = judo.Currency
            };

            // The service returns the session as raw JSON text, which is parsed here to get its
            // Reference.
            var response = await _judoWebService.CreatePaymentSession(session, CancellationToken.Token);
            var token = JsonConvert.DeserializeObject<PaymentSessionResponse>(response);
            // The card's token, consumer token, receipt id and creation time all go into the query
            // below.
            ApiUserCreditCard card = await _paymentService.GetDefault();


            // GetValueOrDefault sends a receipt id of 0 when the card has none.
            var json = JsonConvert.SerializeObject(new PaymentQueryRequest
            {
                OperationType = OperationType.PaymentMethod,
                JudoDetails = new JudoQueryDetails
                {
                    ApiToken = judo.Token,
                    JudoId = judo.JudoId.Replace("-", "")
                },
                PaymentDetails = new PaymentQueryDetails
                {
                    PaymentSession = token.Reference,
                    Amount = judo.Amount,
                    CardToken = card.cardToken,
                    Currency = judo.Currency,
                    YourConsumerReference = judo.ConsumerReference,
                    YourPaymentReference = judo.PaymentReference,
                    ConsumerToken = card.consumerToken,
                    ReceiptId = card.receiptId.GetValueOrDefault(),
                    CardRegistered = card.createdAt
                }
            });
            // The key is chosen by the same rule as for pre-authorisation links: the environment
            // variable if set, otherwise the live or test key.
            var key = Environment.GetEnvironmentVariable("RENBEMEX_JUDO_QUERY_KEY") ?? (_paymentConfiguration.IsLive ? "<LIVE_ENCRYPTION_KEY>" : "<TEST_ENCRYPTION_KEY>");
            var secret = (json.Encrypt(key)).Decrypt(key);
            // The result is the base URL immediately followed by the encrypted text, with no
            // separator added here.
            return _paymentConfiguration.JudoWebUrl + json.Encrypt(key);
        }

        /// <summary>
        /// Top-up link; the requested amount is sent in the query, and is also what the top-up
        /// settings are built from.
        /// </summary>
        public async Task<string> CreateTopUpUrl(decimal amount)
        {
            // The requested amount goes into the top-up settings. The session takes its amount
            // from those settings, while the query below uses the parameter directly.
            Judo judo = await JudoHelper.GetForTopUp(amount);
            var session = new PaymentSession
            {
                YourConsumerReference = judo.ConsumerReference,
                YourPaymentReference = judo.PaymentReference,
                Amount = judo.Amount,
                JudoId = judo.JudoId.Replace("-", ""),
                Currency = judo.Currency
            };

            var response = await _judoWebService.CreatePaymentSession(session, CancellationToken.Token);
            var token = JsonConvert.DeserializeObject<PaymentSessionResponse>(response);
            // Top-ups use the standard payment service's default card, not the e-voucher one.
            ApiUserCreditCard card = await _paymentService.GetDefault();

            // The TopUp operation type is what separates this query from the pay-with-saved-card
            // query, along with the amount source.
            var json = JsonConvert.SerializeObject(new PaymentQueryRequest
            {
                OperationType = OperationType.TopUp,
                JudoDetails = new JudoQueryDetails
                {
                    ApiToken = judo.Token,
                    JudoId = judo.JudoId.Replace("-", "")
                },
                PaymentDetails = new PaymentQueryDetails
                {
                    PaymentSession = token.Reference,
                    Amount = amount,
                    CardToken = card.cardToken,
                    Currency = judo.Currency,
                    YourConsumerReference = judo.ConsumerReference,
                    YourPaymentReference = judo.PaymentReference,
                    ConsumerToken = card.consumerToken,
                    ReceiptId = card.receiptId.GetValueOrDefault(),
                    CardRegistered = card.createdAt
                }
            });

            // The key is chosen by the same rule as for the other links.
            var key = Environment.GetEnvironmentVariable("RENBEMEX_JUDO_QUERY_KEY") ?? (_paymentConfiguration.IsLive ? "<LIVE_ENCRYPTION_KEY>" : "<TEST_ENCRYPTION_KEY>");
            var secret = (json.Encrypt(key)).Decrypt(key);
            // The URL is built the same way as for the other links: the base URL followed by the
            // encrypted query.
            return _paymentConfiguration.JudoWebUrl + json.Encrypt(key);
        }

        /// <summary>
        /// Same shape as the payment link, but uses the e-voucher settings and the e-voucher
        /// default card.
        /// </summary>
        public async Task<string> CreateEvoucherPaymentUrl()
        {
            // E-voucher pay settings supply the amount, references and token here.
            Judo judo = await JudoHelper.GetForPayEvoucher();
            var session = new PaymentSession
            {
                YourConsumerReference = judo.ConsumerReference,
                YourPaymentReference = judo.PaymentReference,
                Amount = judo.Amount,
                JudoId = judo.JudoId.Replace("-", ""),
                Currency = judo.Currency
            };

            // The e-voucher session is opened the same way as for a normal payment, with the
            // inherited cancellation token.
            var response = await _judoWebService.CreatePaymentSession(session, CancellationToken.Token);
            var token = JsonConvert.DeserializeObject<PaymentSessionResponse>(response);
            // The card comes from the e-voucher payment service, so the standard default card is
            // never used for e-voucher payments.
            ApiUserCreditCard card = await _paymentEvoucherService.GetDefault();


            // The operation type is PaymentMethod, the same as in CreatePaymentUrl. Only the
            // settings and the card differ from a normal payment link.
            var json = JsonConvert.SerializeObject(new PaymentQueryRequest
            {
                OperationType = OperationType.PaymentMethod,
                JudoDetails = new JudoQueryDetails
                {
                    ApiToken = judo.Token,
                    JudoId = judo.JudoId.Replace("-", "")
                },
                PaymentDetails = new PaymentQueryDetails
                {
                    PaymentSession = token.Reference,
                    Amount = judo.Amount,
                    CardToken = card.cardToken,
                    Currency = judo.Currency,
                    YourConsumerReference = judo.ConsumerReference,
                    YourPaymentReference = judo.PaymentReference,
                    ConsumerToken = card.consumerToken,
                    ReceiptId = card.receiptId.GetValueOrDefault(),
                    CardRegistered = card.createdAt
                }
            });

            // The key is chosen by the same rule as for the other links.
            var key = Environment.GetEnvironmentVariable("RENBEMEX_JUDO_QUERY_KEY") ?? (_paymentConfiguration.IsLive ? "<LIVE_ENCRYPTION_KEY>" : "<TEST_ENCRYPTION_KEY>");
            var secret = (json.Encrypt(key)).Decrypt(key);
            // As with the other links, only the encrypted query is appended to the base URL.
            return _paymentConfiguration.JudoWebUrl + json.Encrypt(key);
        }
    }
}
