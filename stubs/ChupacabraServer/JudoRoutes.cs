// Stand-in for the Judo card payment service (billing, not rebuilt here), in the same server under /judo: its web
// API's payment sessions, and the hosted payment page the app opens with an encrypted query. The page shows what
// is paid and answers the app through the page's script bridge, invokeCSharpAction('<json>'). Also the gateway the
// JudoPay SDK's card pages call (/judo/transactions/...). Every payment and card registration is declined unless a
// test's own call (POST /standin/judo/approveNext) set the next one paid.
// Sessions, registered cards and receipts are kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.Enums;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public partial class Seed
    {
        public JudoAccount judo { get; set; } = new JudoAccount();
    }

    /// <summary>
    /// The merchant's account: its judo id, the API token and secret the app's gateway setting holds, the key the
    /// page's query is encrypted with; and what the service keeps: sessions, receipts, consumers' tokens.
    /// </summary>
    public class JudoAccount
    {
        public string judoId { get; set; }
        public string apiToken { get; set; }
        public string apiSecret { get; set; }
        public string queryKey { get; set; }
        public int approvals { get; set; }
        public List<JudoSession> sessions { get; set; } = new List<JudoSession>();
        public List<JudoReceipt> receipts { get; set; } = new List<JudoReceipt>();
        public Dictionary<string, string> consumerTokens { get; set; } = new Dictionary<string, string>();
    }

    public class JudoSession
    {
        public string reference { get; set; }
        public string judoId { get; set; }
        public decimal amount { get; set; }
        public string currency { get; set; }
        public string yourConsumerReference { get; set; }
        public string yourPaymentReference { get; set; }
        public bool answered { get; set; }
    }

    /// <summary>A paid session: a card registration (its card's token is the one to pay with later) or a payment.</summary>
    public class JudoReceipt
    {
        public long receiptId { get; set; }
        public string reference { get; set; }
        public bool registration { get; set; }
        public decimal amount { get; set; }
        public string currency { get; set; }
        public string yourConsumerReference { get; set; }
        public string consumerToken { get; set; }
        public string yourPaymentReference { get; set; }
        public string cardToken { get; set; }
        public string cardLastfour { get; set; }
        public int cardType { get; set; }
        public string endDate { get; set; }
        public DateTime createdAt { get; set; } = DateTime.UtcNow;
        /// <summary>What a payment's receipt paid for at the backend (an order, a top-up, an e-voucher), once it did.</summary>
        public string usedFor { get; set; }
    }

    /// <summary>A card registration or a payment with a registered card, as the SDK's pages send it to the gateway.</summary>
    public class JudoTransactionRequest : JudoSessionRequest
    {
        public string cardNumber { get; set; }
        public string expiryDate { get; set; }
        public string cardToken { get; set; }
        public string consumerToken { get; set; }
    }

    public class JudoSessionRequest
    {
        public string judoId { get; set; }
        public string yourConsumerReference { get; set; }
        public string yourPaymentReference { get; set; }
        public string currency { get; set; }
        public decimal amount { get; set; }
    }

    /// <summary>The page's query, as the app serialises it before encrypting it.</summary>
    public class JudoPageQuery
    {
        public OperationType OperationType { get; set; }
        public JudoPageCredentials JudoDetails { get; set; }
        public JudoPagePayment PaymentDetails { get; set; }
    }

    public class JudoPageCredentials
    {
        public string JudoId { get; set; }
        public string ApiToken { get; set; }
    }

    public class JudoPagePayment
    {
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string YourConsumerReference { get; set; }
        public string YourPaymentReference { get; set; }
        public string PaymentSession { get; set; }
        public string CardToken { get; set; }
        public string ConsumerToken { get; set; }
    }

    public static class JudoRoutes
    {
        private static readonly JsonSerializerOptions QueryOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() }
        };

        private static IResult ApiError(int status, string message) => Results.Json(new { message, code = status }, statusCode: status);

        private static string Html(string text) => WebUtility.HtmlEncode(text ?? "");

        private static IResult Page(string heading, string body)
            => Results.Content($"<!DOCTYPE html>\n<html><head><title>Judopay</title></head><body>\n<h1>{Html(heading)}</h1>\n{body}</body></html>\n",
                "text/html; charset=utf-8");

        private static string Money(decimal amount, string currency)
        {
            var symbol = currency == "GBP" ? "£" : currency == "EUR" ? "€" : currency == "USD" ? "$" : currency + " ";
            return symbol + amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string CardName(int cardType) => cardType == 1 ? "Visa" : cardType == 2 ? "Mastercard" : cardType == 8 ? "Amex" : "Card";

        /// <summary>The card type number of a card number (the numbering the app's card type table reads).</summary>
        private static int CardType(string number)
            => number.StartsWith("4") ? 1 : number.StartsWith("5") || number.StartsWith("2") ? 2 : number.StartsWith("34") || number.StartsWith("37") ? 8 : 0;

        /// <summary>The Basic credentials of the merchant's API token and secret.</summary>
        private static bool IsMerchant(HttpContext context, JudoAccount judo)
        {
            var header = context.Request.Headers.Authorization.ToString();
            return header == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(judo.apiToken + ":" + judo.apiSecret));
        }

        /// <summary>The page's query, decrypted with the page's key, and its open session; null when either is not valid.</summary>
        private static (JudoPageQuery query, JudoSession session) Open(JudoAccount judo, string r)
        {
            JudoPageQuery query;
            try
            {
                query = JsonSerializer.Deserialize<JudoPageQuery>((r ?? "").Decrypt(judo.queryKey), QueryOptions);
            }
            catch (JsonException)
            {
                return (null, null);
            }
            var session = judo.sessions.FirstOrDefault(s => s.reference == query?.PaymentDetails?.PaymentSession);
            if (session == null || session.answered || query.JudoDetails?.ApiToken != judo.apiToken || query.JudoDetails.JudoId != session.judoId
                || query.PaymentDetails.Amount != session.amount || query.PaymentDetails.YourConsumerReference != session.yourConsumerReference)
                return (null, null);
            return (query, session);
        }

        private const string Declined = "The card was declined";

        /// <summary>A payment session for the request's judo id, amount and references.</summary>
        private static JudoSession Session(JudoSessionRequest body) => new JudoSession
        {
            reference = Guid.NewGuid().ToString("N"),
            judoId = body.judoId,
            amount = body.amount,
            currency = body.currency,
            yourConsumerReference = body.yourConsumerReference ?? "",
            yourPaymentReference = body.yourPaymentReference
        };

        /// <summary>The registration of the card a payment is made with, if this consumer registered it.</summary>
        private static JudoReceipt CardOf(JudoAccount judo, string cardToken, string consumerToken)
            => judo.receipts.FirstOrDefault(r => r.registration && r.cardToken == cardToken && r.consumerToken == consumerToken);

        private static bool IsCard(string number, string expiry)
            => Regex.IsMatch(number, "^[0-9]{12,19}$") && Regex.IsMatch(expiry ?? "", "^(0[1-9]|1[0-2])/[0-9]{2}$");

        /// <summary>
        /// The receipt of a session paid: a card registered (its number and expiry), or a payment with a card the
        /// consumer registered. Null, and nothing paid, when it is declined: every one is, unless a test approved it.
        /// </summary>
        private static JudoReceipt Approve(JudoAccount judo, JudoSession session, bool registration, string number, string expiry, JudoReceipt card)
        {
            if (judo.approvals == 0 || (!registration && card == null))
                return null;
            judo.approvals--;
            if (!judo.consumerTokens.TryGetValue(session.yourConsumerReference, out var consumerToken))
                judo.consumerTokens[session.yourConsumerReference] = consumerToken = Guid.NewGuid().ToString("N");
            var receipt = new JudoReceipt
            {
                receiptId = 7000000001 + judo.receipts.Count,
                reference = session.reference,
                registration = registration,
                amount = session.amount,
                currency = session.currency,
                yourConsumerReference = session.yourConsumerReference,
                consumerToken = consumerToken,
                yourPaymentReference = session.yourPaymentReference,
                cardToken = registration ? Guid.NewGuid().ToString("N") : card.cardToken,
                cardLastfour = registration ? number.Substring(number.Length - 4) : card.cardLastfour,
                cardType = registration ? CardType(number) : card.cardType,
                endDate = registration ? expiry : card.endDate
            };
            judo.receipts.Add(receipt);
            return receipt;
        }

        /// <summary>A receipt as the service answers it.</summary>
        private static Dictionary<string, object> ReceiptAnswer(JudoReceipt receipt) => new Dictionary<string, object>
        {
            ["receiptId"] = receipt.receiptId,
            ["yourPaymentReference"] = receipt.yourPaymentReference,
            ["createdAt"] = receipt.createdAt,
            ["result"] = "Success",
            ["message"] = "Approved",
            ["amount"] = receipt.amount,
            ["cardDetails"] = new { receipt.cardLastfour, receipt.endDate, receipt.cardToken, receipt.cardType },
            ["consumer"] = new { receipt.consumerToken, receipt.yourConsumerReference }
        };

        /// <summary>A payment's receipt (not a card registration) of this amount and reference, not used before.</summary>
        public static JudoReceipt Payment(this JudoAccount judo, string receiptId, string reference, decimal amount)
            => judo.receipts.FirstOrDefault(r => !r.registration && r.usedFor == null && r.receiptId.ToString(CultureInfo.InvariantCulture) == receiptId
                                                 && r.yourPaymentReference == reference && r.amount == amount);

        private static string Answer(OperationType operation)
            => operation == OperationType.PreAuthorization ? "PAYMENT" : operation == OperationType.PaymentMethod ? "PAYMENT_AS_HOP" : "TOPUP";

        /// <summary>The page that hands the answer to the app: the bridge's argument is a script string holding the JSON.</summary>
        private static IResult Reply(string heading, object answer)
        {
            var json = JsonSerializer.Serialize(answer).Replace("\\", "\\\\").Replace("'", "\\'");
            return Page(heading, $"<script>invokeCSharpAction('{json}');</script>\n");
        }

        private static IResult Form(JudoAccount judo, JudoPageQuery query, JudoSession session, string r, string error)
        {
            var body = new StringBuilder();
            if (error != null)
                body.Append($"<p>{Html(error)}</p>\n");
            body.Append($"<p>Amount: {Html(Money(session.amount, session.currency))}</p>\n");
            body.Append($"<form method=\"post\" action=\"DoPayment\">\n<input type=\"hidden\" name=\"r\" value=\"{Html(r)}\">\n");
            if (query.OperationType == OperationType.PreAuthorization)
            {
                body.Append("<label>Card number <input type=\"text\" name=\"cardNumber\" value=\"4976000000003436\"></label>\n");
                body.Append("<label>Expiry date <input type=\"text\" name=\"expiryDate\" value=\"12/30\"></label>\n");
            }
            else
            {
                var card = CardOf(judo, query.PaymentDetails.CardToken, query.PaymentDetails.ConsumerToken);
                body.Append($"<p>Card: {Html(card == null ? "not known" : CardName(card.cardType) + " ending " + card.cardLastfour)}</p>\n");
            }
            body.Append("<button type=\"submit\" name=\"action\" value=\"pay\">Pay</button>\n");
            body.Append("<button type=\"submit\" name=\"action\" value=\"cancel\">Cancel</button>\n</form>\n");
            return Page(query.OperationType == OperationType.PreAuthorization ? "Register a card" : query.OperationType == OperationType.PaymentMethod ? "Card payment" : "Top up", body.ToString());
        }

        public static void MapJudoRoutes(this WebApplication app, Store store)
        {
            var judo = store.Seed.judo;

            // The web API: a payment session for the merchant's judo id, its amount and references.
            app.MapPost("/judo/webpayments/payments", (HttpContext context, JudoSessionRequest body) =>
            {
                if (!IsMerchant(context, judo))
                    return ApiError(401, "Authorization has been denied for this request");
                if (body.judoId != judo.judoId.Replace("-", "") || string.IsNullOrEmpty(body.yourConsumerReference)
                    || string.IsNullOrEmpty(body.yourPaymentReference) || body.amount < 0)
                    return ApiError(400, "Sorry, we're unable to process your request. Please check your details and try again.");
                var session = Session(body);
                lock (store.Lock)
                    judo.sessions.Add(session);
                return Results.Json(new { postUrl = $"{context.Request.Scheme}://{context.Request.Host}/judo/DoPayment", reference = session.reference });
            });

            // The hosted page: what is paid, the card to register or the card paid with, Pay and Cancel.
            app.MapGet("/judo/DoPayment", (string r) =>
            {
                r = (r ?? "").Replace(" ", "+");
                lock (store.Lock)
                {
                    var (query, session) = Open(judo, r);
                    return query == null ? Page("Payment", "<p>This payment link is not valid.</p>\n") : Form(judo, query, session, r, null);
                }
            });

            app.MapPost("/judo/DoPayment", async (HttpContext context) =>
            {
                var form = await context.Request.ReadFormAsync();
                var r = form["r"].ToString();
                lock (store.Lock)
                {
                    var (query, session) = Open(judo, r);
                    if (query == null)
                        return Page("Payment", "<p>This payment link is not valid.</p>\n");
                    var operationType = Answer(query.OperationType);
                    var registration = query.OperationType == OperationType.PreAuthorization;
                    var number = Regex.Replace(form["cardNumber"].ToString(), "\\s", "");
                    var expiry = form["expiryDate"].ToString().Trim();
                    if (form["action"] == "cancel")
                    {
                        session.answered = true;
                        return Reply("Payment cancelled", new { status = 400, operationType, name = "Cancelled", message = "The payment was cancelled" });
                    }
                    if (registration && !IsCard(number, expiry))
                        return Form(judo, query, session, r, "Enter the card's number and its expiry date (MM/YY).");
                    session.answered = true;
                    var receipt = Approve(judo, session, registration, number, expiry,
                        registration ? null : CardOf(judo, query.PaymentDetails.CardToken, query.PaymentDetails.ConsumerToken));
                    if (receipt == null)
                        return Reply("Payment declined", new { status = 400, operationType, name = "Declined", message = Declined });
                    var answer = ReceiptAnswer(receipt);
                    answer["status"] = 200;
                    answer["operationType"] = operationType;
                    return Reply("Payment approved", answer);
                }
            });

            // The gateway the SDK's card pages call (the app's environment URL), with the merchant's credentials: a card
            // registered, or a payment with a card the consumer registered. A declined one is answered as a receipt too.
            IResult Transaction(HttpContext context, JudoTransactionRequest body, bool registration)
            {
                if (!IsMerchant(context, judo))
                    return ApiError(401, "Authorization has been denied for this request");
                var number = Regex.Replace(body.cardNumber ?? "", "\\s", "");
                if (body.judoId?.Replace("-", "") != judo.judoId.Replace("-", "") || body.amount < 0 || (registration && !IsCard(number, body.expiryDate)))
                    return ApiError(400, "Sorry, we're unable to process your request. Please check your details and try again.");
                var session = Session(body);
                lock (store.Lock)
                {
                    var receipt = Approve(judo, session, registration, number, body.expiryDate, registration ? null : CardOf(judo, body.cardToken, body.consumerToken));
                    return Results.Json(receipt != null ? ReceiptAnswer(receipt) : new Dictionary<string, object>
                    {
                        ["result"] = "Declined", ["message"] = Declined, ["amount"] = body.amount, ["yourPaymentReference"] = body.yourPaymentReference
                    });
                }
            }
            app.MapPost("/judo/transactions/registercard", (HttpContext context, JudoTransactionRequest body) => Transaction(context, body, true));
            app.MapPost("/judo/transactions/payments", (HttpContext context, JudoTransactionRequest body) => Transaction(context, body, false));

            // Controls for runs and tests: the next payment or registration is paid; the app's settings for this
            // merchant (the gateway made with the project's own Crypto.Encrypting under the passphrase the app is given).
            app.MapPost("/standin/judo/approveNext", () =>
            {
                lock (store.Lock)
                    judo.approvals++;
                return Results.Ok();
            });
            app.MapGet("/standin/judo/gateway", (string passphrase)
                => Results.Text(Evvoto.Mobile.Core.Crypto.Crypto.Encrypting(judo.apiToken + "|" + judo.apiSecret, passphrase)));
            app.MapGet("/standin/judo/merchantId", () => Results.Text(judo.judoId));
            app.MapGet("/standin/judo/queryKey", () => Results.Text(judo.queryKey));
        }
    }
}
