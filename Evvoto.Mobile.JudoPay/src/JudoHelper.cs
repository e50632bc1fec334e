/*
 * Builds Judo payment settings for card registration, single-order and multiple-order payment,
 * e-voucher purchase and top-up, and loads the default saved card for token payment. Credentials
 * come either from the payment service or from a gateway string that is decrypted with a
 * passphrase and checked for "_" and "|" before its two parts are taken. Get and GetEvoucher build
 * the base object with a nominal amount and fixed card options; each GetFor method calls one of
 * them first and then overwrites the theme, consumer reference, payment reference, amount and
 * metadata, so those overrides must come after the base is built. Pay and PayEvoucher read back
 * the expiry that card registration caches under a key derived from the card token. Every method
 * resolves its services from the locator at each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.Crypto;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using JudoDotNetXamarin;
using JudoPayDotNet.Enums;
using Splat;

namespace Evvoto.Mobile.JudoPay
{
    public static partial class JudoHelper
    {
        /// <summary>
        /// Builds base gateway settings with a nominal 0.10 amount. Dynamic credentials come from
        /// the location's or the parent's configuration; otherwise they come from the decrypted
        /// local gateway string.
        /// </summary>
        public static async Task<Judo> Get()
        {
            var paymentConfiguration = Locator.Current.GetService<IPaymentConfiguration>();
            var config = Locator.Current.GetService<IJudoTheming>();
            var appConfig = Locator.Current.GetService<IAppConfig>();
            var paymentService = Locator.Current.GetService<IPaymentService>();
            // This flag alone picks the credential source: the payment service when it is on, the
            // locally decrypted gateway string when it is off.
            if (appConfig.EnableDynamicJudoCredentials)
            {
                // Both dynamic branches take the environment from the local payment configuration
                // and set no payment reference.
                if (await paymentService.IsLocationBased())
                {
                    var user = Locator.Current.GetService<IUserService>();
                    // The merchant id, secret and token come from the configuration for the user's
                    // current location id.
                    var configuration = await paymentService.GetConfiguration(user.LocationId);
                    return new Judo
                    {
                        JudoId = configuration.MerchantId,
                        Environment = paymentConfiguration.IsLive ? JudoEnvironment.Live : JudoEnvironment.Sandbox,
                        ConsumerReference = "",
                        AmexAccepted = true,
                        AvsEnabled = false,
                        MaestroAccepted = true,
                        RootedDevicesAllowed = true,
                        Amount = 0.10M,
                        Currency = GetCurrency(),
                        Secret = configuration.Secret,
                        Token = configuration.Token,
                        Theme = config.AddCardTheme
                    };
                }
                
                // When payments are not location based, the parent configuration supplies the
                // credentials instead.
                var response = await paymentService.GetParentConfiguration();
                return new Judo
                {
                    JudoId = response.MerchantId,
                    Environment = paymentConfiguration.IsLive ? JudoEnvironment.Live : JudoEnvironment.Sandbox,
                    ConsumerReference = "",
                    AmexAccepted = true,
                    AvsEnabled = false,
                    MaestroAccepted = true,
                    RootedDevicesAllowed = true,
                    Amount = 0.10M,
                    Currency = GetCurrency(),
                    Secret = response.Secret,
                    Token = response.Token,
                    Theme = config.AddCardTheme
                };
            }
            else
            {
                // The passphrase comes from an environment variable, with a fixed fallback when
                // the variable is unset; a failed decryption propagates to the caller.
                var token = Crypto.DecryptString(paymentConfiguration.Gateway, Environment.GetEnvironmentVariable("RENBEMEX_JUDO_GATEWAY_PASSPHRASE") ?? "<GATEWAY_DECRYPTION_KEY>");
                // The decrypted value must contain both "_" and "|" before it is split into token
                // and secret.
                if (!ContainsCorrectString(token)) throw new Exception("Incorrectly formated string");

                // The part selected with true becomes Token and the one selected with false
                // becomes Secret; the same mapping holds in GetEvoucher and GetToken.
                var part1 = GetPart(token, true);
                var part2 = GetPart(token, false);
                // Only this branch sets a random GUID payment reference; the callers below
                // overwrite it.
                return new Judo()
                {
                    JudoId = paymentConfiguration.MerchantId,
                    Environment = paymentConfiguration.IsLive ? JudoEnvironment.Live : JudoEnvironment.Sandbox,
                    ConsumerReference = "",
                    AmexAccepted = true,
                    AvsEnabled = false,
                    MaestroAccepted = true,
                    RootedDevicesAllowed = true,
                    Amount = 0.10M,
                    Currency = GetCurrency(),
                    Secret = part2,
                    Token = part1,
                    Theme = config.AddCardTheme,
                    PaymentReference = Guid.NewGuid().ToString()
                };
            }
        }

        /// <summary>
        /// Same as the static-credential path of Get, but reads the e-voucher gateway configuration
        /// and sets no payment reference.
        /// </summary>
        public static Judo GetEvoucher()
        {
            // The e-voucher configuration also supplies IsLive, so its environment can differ from
            // the one Get uses.
            var gateway = Locator.Current.GetService<IPaymentEvoucherConfiguration>();
            var config = Locator.Current.GetService<IJudoTheming>();
            var token = Crypto.DecryptString(gateway.Gateway, Environment.GetEnvironmentVariable("RENBEMEX_JUDO_GATEWAY_PASSPHRASE") ?? "<GATEWAY_DECRYPTION_KEY>");
            // Neither EnableDynamicJudoCredentials nor the payment service is consulted here;
            // e-voucher credentials always come from the decrypted string.
            if (!ContainsCorrectString(token)) throw new Exception("Incorrectly formated string");

            var part1 = GetPart(token, true);
            var part2 = GetPart(token, false);
            return new Judo()
            {
                JudoId = gateway.MerchantId,
                Environment = gateway.IsLive ? JudoEnvironment.Live : JudoEnvironment.Sandbox,
                ConsumerReference = "",
                AmexAccepted = true,
                AvsEnabled = false,
                MaestroAccepted = true,
                RootedDevicesAllowed = true,
                Amount = 0.10M,
                Currency = GetCurrency(),
                Secret = part2,
                Token = part1,
                Theme = config.AddCardTheme
            };
        }

        /// <summary>
        /// Card payment settings for a single order. The amount is the order total minus discounts,
        /// rounded to 2 places, and becomes 0 when the result is not positive.
        /// </summary>
        public static async Task<Judo> GetForPay()
        {
            var basket = Locator.Current.GetService<IBasketService>();
            var paymentService = Locator.Current.GetService<IPaymentService>();
            var config = Locator.Current.GetService<IJudoTheming>();
            var user = Locator.Current.GetService<IUserService>();
            var currentCard = await paymentService.GetDefault();
            // The amount starts at 0.00 and keeps that value unless both checks below pass.
            decimal amount = Math.Round(0M, 2);
            // Discounts are subtracted only when the price total is positive; a zero or negative
            // total leaves the amount at 0.
            if (basket.OrderVerify.priceTotal > 0)
            {
                // Rounding happens after the subtraction. With priceTotal 10.00 and totalDiscounts
                // 12.00 the result is -2.00, which fails the next check, so 0 is charged.
                var total = Math.Round(basket.OrderVerify.priceTotal - basket.OrderVerify.totalDiscounts, 2);
                if (total > 0)
                {
                    amount = total;
                }
            }

            // Get runs before the overrides below, so its theme, consumer reference, nominal
            // amount and any GUID reference are all replaced; on the static path it throws if the
            // gateway string is malformed.
            var judo = await Get();
            judo.Theme = config.PayTheme;
            judo.ConsumerReference = user.ConsumerReference;
            // Reference is the Base64 of "lastDigits:yyMMddHHmmssfff" plus "-PREORDER"; for
            // example, "1234:250101120000123" is encoded and then suffixed. The timestamp's
            // milliseconds keep references distinct between attempts.
            judo.PaymentReference = $"{EncodeToBase64Format($"{currentCard.lastDigits}:{DateTime.Now:yyMMddHHmmssfff}")}-PREORDER";
            judo.Amount = amount;
            // A new dictionary replaces any metadata set earlier, and the transaction reference
            // repeats the payment reference just built.
            judo.MetaData = new Dictionary<string, string>
            {
                { "clientTransactionReference", judo.PaymentReference },
                { "orderReference", basket.OrderVerify.checkoutId }
            };

            return judo;
        }

        /// <summary>
        /// Same as GetForPay, but based on the multiple-order verification.
        /// </summary>
        public static async Task<Judo> GetForMultiplePay()
        {
            var basket = Locator.Current.GetService<IBasketService>();
            var paymentService = Locator.Current.GetService<IPaymentService>();
            var config = Locator.Current.GetService<IJudoTheming>();
            var user = Locator.Current.GetService<IUserService>();
            var currentCard = await paymentService.GetDefault();
            // Same rule as GetForPay: 0 unless the discounted multiple-order total, rounded to 2
            // places, is positive.
            decimal amount = Math.Round(0M, 2);
            if (basket.MultipleOrderVerify.priceTotal > 0)
            {
                var total = Math.Round(basket.MultipleOrderVerify.priceTotal - basket.MultipleOrderVerify.totalDiscounts, 2);
                if (total > 0)
                {
                    amount = (decimal)total;
                }
            }

            // The nominal 0.10 amount from Get is overwritten below by the computed amount, so a
            // non-positive total is sent as 0.
            var judo = await Get();
            judo.Theme = config.PayTheme;
            judo.ConsumerReference = user.ConsumerReference;
            judo.PaymentReference = $"{EncodeToBase64Format($"{currentCard.lastDigits}:{DateTime.Now:yyMMddHHmmssfff}")}-PREORDER";
            judo.Amount = amount;
            judo.MetaData = new Dictionary<string, string>
            {
                { "clientTransactionReference", judo.PaymentReference },
                { "orderReference", basket.MultipleOrderVerify.checkoutId }
            };
            return judo;
        }

        /// <summary>
        /// The result of GetDefault is discarded; only the call itself is made. The e-voucher's own
        /// transaction reference serves as both the payment and the order reference.
        /// </summary>
        public static async Task<Judo> GetForPayEvoucher()
        {
            var basket = Locator.Current.GetService<IEvoucherService>();
            var paymentService = Locator.Current.GetService<IPaymentEvoucherService>();
            var config = Locator.Current.GetService<IJudoTheming>();
            var user = Locator.Current.GetService<IUserService>();
            await paymentService.GetDefault();

            // GetEvoucher is synchronous and takes its credentials from the e-voucher gateway
            // string, whatever the dynamic-credentials setting is.
            var judo = GetEvoucher();
            judo.Theme = config.PayTheme;
            judo.ConsumerReference = user.ConsumerReference;
            // The reference is taken as stored on the new e-voucher, with no Base64 encoding and
            // no timestamp.
            judo.PaymentReference = basket.EvoucherNew.evoucher.transactionRef;
            // Negative or zero prices become 0, and the result is rounded to 2 places.
            judo.Amount = Math.Round((decimal)basket.EvoucherNew.configuration.price <= 0 ? 0 : (decimal)basket.EvoucherNew.configuration.price, 2);
            judo.MetaData = new Dictionary<string, string>
            {
                { "clientTransactionReference", judo.PaymentReference },
                { "orderReference", basket.EvoucherNew.evoucher.transactionRef }
            };
            return judo;
        }

        /// <summary>
        /// The top-up amount is used as given, without rounding or a positivity check. The
        /// reference encodes the card id rather than card digits and ends in "-TOPUP".
        /// </summary>
        public static async Task<Judo> GetForTopUp(decimal amount)
        {
            var config = Locator.Current.GetService<IJudoTheming>();
            var user = Locator.Current.GetService<IUserService>();
            
            // The top-up path uses the same base credentials as order payment and replaces only
            // the theme, references, amount and metadata.
            var judo = await Get();
            judo.Theme = config.TopUpTheme;
            judo.ConsumerReference = user.ConsumerReference;
            // For card id 42 the text "42:" plus the yyMMddHHmmssfff timestamp is Base64-encoded
            // and then "-TOPUP" is appended.
            judo.PaymentReference =
                $"{EncodeToBase64Format($"{user.CardId}:{DateTime.Now:yyMMddHHmmssfff}")}-TOPUP";
            judo.Amount = amount;
            // The currency is read again from the currency service at this point.
            judo.Currency = GetCurrency();
            // Top-up metadata carries the card id and the user id instead of an order reference.
            judo.MetaData = new Dictionary<string, string>
            {
                { "clientTransactionReference", judo.PaymentReference },
                { "cardId", user.CardId.ToString()},
                { "_customerIdKey", user.UserId.ToString()}
            };
            return judo;
        }

        private static bool ContainsCorrectString(string value)
        {
            // Both characters must be present anywhere in the value; their order and count are not
            // checked. A null value throws here instead of returning false.
            return value.Contains("_") && value.Contains("|");
        }

        /// <summary>
        /// Any currency other than EUR or USD falls back to GBP.
        /// </summary>
        private static string GetCurrency()
        {
            var currencyService = Locator.Current.GetService<ICurrencyService>();
            // For example, Currency.Usd gives "USD", while any other member, or one added later,
            // gives "GBP".
            return currencyService.Current switch
            {
                Currency.Eur => "EUR",
                Currency.Usd => "USD",
                _ => "GBP"
            };
        }

        /// <summary>
        /// Loads the default saved card for token payment. An unknown cardType name makes
        /// Enum.Parse throw.
        /// </summary>
        public static async Task<TokenPaymentDefaultsViewModel> Pay()
        {
            var payment = Locator.Current.GetService<IPaymentService>();
            var cache = Locator.Current.GetService<ICacheService>();
            var current = await payment.GetDefault();
            // Enum.Parse with this overload is case-sensitive, so cardType must match a member
            // name exactly or be a numeric string.
            CardNetwork network = (CardNetwork) Enum.Parse(typeof(CardNetwork), current.cardType);
            string expDate = "";
            try
            {
                // The key is built from the card token the same way AddCard builds it when it
                // caches the expiry after registration.
                var expData = cache.Get<ExpirationDate>(CacheKeys.CardExpiration(current.cardToken));
                // When nothing is cached the expiry stays empty, and payment still goes ahead
                // without it.
                if (expData != null)
                {
                    expDate = expData.ToString();
                }
            }
            catch (Exception ex)
            {
                // A failed read sets the expiry to null and deletes the cached entry, so later
                // loads find nothing instead of hitting the same failure; the error is reported
                // and not rethrown.
                expDate = null;
                cache.Delete(CacheKeys.CardExpiration(current.cardToken));
                var ac = Locator.Current.GetService<IAppCenterService>();
                ac.GenerateReport(ex);
            }

            // The null from the catch branch, or a null from ToString, becomes "", so the view
            // model always receives a non-null expiry string.
            return new TokenPaymentDefaultsViewModel(current.lastDigits, expDate ?? "", current.cardToken, current.consumerToken, network);
        }
        
        /// <summary>
        /// Same as Pay, but uses the e-voucher payment service.
        /// </summary>
        public static async Task<TokenPaymentDefaultsViewModel> PayEvoucher()
        {
            var payment = Locator.Current.GetService<IPaymentEvoucherService>();
            var cache = Locator.Current.GetService<ICacheService>();
            var current = await payment.GetDefault();
            // As in Pay, an unknown card type name throws before the cache is read.
            CardNetwork network = (CardNetwork) Enum.Parse(typeof(CardNetwork), current.cardType);
            string expDate = "";
            try
            {
                var expData = cache.Get<ExpirationDate>(CacheKeys.CardExpiration(current.cardToken));
                if (expData != null)
                {
                    expDate = expData.ToString();
                }
            }
            catch (Exception ex)
            {
                // The cleanup matches Pay: the entry is removed and the failure is reported.
                expDate = null;
                cache.Delete(CacheKeys.CardExpiration(current.cardToken));
                var ac = Locator.Current.GetService<IAppCenterService>();
                ac.GenerateReport(ex);
            }

            return new TokenPaymentDefaultsViewModel(current.lastDigits, expDate ?? "", current.cardToken, current.consumerToken, network);
        }

        public static string EncodeToBase64Format(string value)
        {
            // The text is encoded as UTF-8 and then as standard padded Base64; for example, "ab"
            // gives "YWI=".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// When an e-voucher configuration is registered, its gateway takes precedence. Returns the
        /// Base64 of "token:secret".
        /// </summary>
        public static string PaymentSessionToken()
        {
            var gateway = Locator.Current.GetService<IPaymentConfiguration>();
            var gatewayEVoucher = Locator.Current.GetService<IPaymentEvoucherConfiguration>();
            // The main payment configuration is dereferenced only when no e-voucher configuration
            // is registered, because the locator returns null for a missing service.
            var token = Crypto.DecryptString(gatewayEVoucher != null? gatewayEVoucher.Gateway : gateway.Gateway, Environment.GetEnvironmentVariable("RENBEMEX_JUDO_GATEWAY_PASSPHRASE") ?? "<GATEWAY_DECRYPTION_KEY>");
                if (!ContainsCorrectString(token)) throw new Exception("Incorrectly formated string");

                var part1 = GetPart(token, true);
                var part2 = GetPart(token, false);
                // The first part is written before the colon and the second part after it,
                // matching the Token and Secret mapping used in Get.
                return EncodeToBase64Format(part1 + ":" + part2);
        }

        public static string GetToken()
        {
            var paymentConfiguration = Locator.Current.GetService<IPaymentConfiguration>();
            var token = Crypto.DecryptString(paymentConfiguration.Gateway, Environment.GetEnvironmentVariable("RENBEMEX_JUDO_GATEWAY_PASSPHRASE") ?? "<GATEWAY_DECRYPTION_KEY>");
            if (!ContainsCorrectString(token)) throw new Exception("Incorrectly formated string");

            // Only the part used as Token in Get is returned, and it is always read from the main
            // payment configuration, never from the e-voucher one.
            return GetPart(token, true);
        }
    }
}
