using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ChupacabraServer;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Crypto;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace RENBEMEX.Tests
{
    /// <summary>
    /// Starts the stand-in backend on a free loopback port, and makes the settings the app reads:
    /// the connection passphrase, and the connection string for the stand-in's own client; the Judo gateway's
    /// passphrase, and the gateway for the stand-in's merchant.
    /// </summary>
    public class ServerFixture : IAsyncLifetime
    {
        public const string Passphrase = "standin-phrase";
        public const string JudoPassphrase = "judo-phrase";

        public WebApplication Server { get; private set; }
        public Store Store { get; private set; }
        public string Url { get; private set; }
        public string Connection { get; private set; }
        public string JudoGateway { get; private set; }

        /// <summary>
        /// The phone and the stand-in's sites keep this machine's clock in the time zone where it is now noon: the app
        /// offers only the day's collection times still ahead (the last at 23:45), so a run at any hour finds them.
        /// </summary>
        static ServerFixture()
        {
            var hours = 12 - DateTime.UtcNow.Hour;
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (hours > 0 ? "-" : "+") + Math.Abs(hours));
            TimeZoneInfo.ClearCachedData();
        }

        public async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("RENBEMEX_CONNECTION_PASSPHRASE", Passphrase);
            Server = ChupacabraServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            await Server.StartAsync();
            Url = Server.Urls.First();
            Store = Server.Services.GetRequiredService<Store>();
            Connection = Crypto.Encrypting(Store.Seed.clientId + "|" + Store.Seed.clientSecret, Passphrase);
            Environment.SetEnvironmentVariable("RENBEMEX_JUDO_GATEWAY_PASSPHRASE", JudoPassphrase);
            JudoGateway = Crypto.Encrypting(Store.Seed.judo.apiToken + "|" + Store.Seed.judo.apiSecret, JudoPassphrase);
        }

        public Task DisposeAsync() => Server.StopAsync();

        /// <summary>The app's API client, with the app's client credentials, pointed at this server.</summary>
        public IChupacabraService Client() => new ChupacabraService().Init(Connection, "18", "2", Url);

        /// <summary>A new active user, registered through the backend's /register with the app's client credentials.</summary>
        /// <param name="email">By default a new address at renbemex.example (cost centres go by the address's domain).</param>
        public User NewUser(string email = null, string password = "Passw0rd!", string firstName = "Test", string lastName = "User", string mobilePhone = null, int? cityId = null)
        {
            email = email ?? $"user-{Guid.NewGuid():N}@renbemex.example";
            Client().Register(new RegisterUserRequest
            {
                login = email, email = email, password = password, firstName = firstName, lastName = lastName, mobilePhone = mobilePhone, cityId = cityId, agreedTerms = true
            }, CancellationToken.None).Wait();
            return Store.FindUser(email);
        }

        /// <summary>
        /// A registration or payment ("registercard", "payments") at the card payment service's gateway, approved, with
        /// the merchant's credentials, as the JudoPay SDK's pages send it: its receipt.
        /// </summary>
        public JsonElement JudoTransaction(string transaction, User user, object details)
        {
            var judo = Store.Seed.judo;
            using var http = new HttpClient();
            http.PostAsync(Url + "/standin/judo/approveNext", null).Result.EnsureSuccessStatusCode();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(judo.apiToken + ":" + judo.apiSecret)));
            var body = JsonSerializer.SerializeToNode(details).AsObject();
            body["judoId"] = judo.judoId;
            body["yourConsumerReference"] = "consumer-" + user.userId;
            body["currency"] = "GBP";
            return http.PostAsJsonAsync(Url + "/judo/transactions/" + transaction, body).Result.Content.ReadFromJsonAsync<JsonElement>().Result;
        }

        /// <summary>
        /// A Visa card the user registered with the card payment service earlier and saved (the backend's /userCards, with
        /// the registration's receipt); the registration's receipt.
        /// </summary>
        public JsonElement SavedCard(User user, string lastDigits, bool isDefault = true)
        {
            var reference = Guid.NewGuid().ToString();
            var receipt = JudoTransaction("registercard", user, new { yourPaymentReference = reference, amount = 0.10m, cardNumber = "400000000000" + lastDigits, expiryDate = "12/30" });
            var client = Client();
            client.GetToken(user.email, user.password, CancellationToken.None).Wait();
            client.PostUserCreditCard(new PostUserCreditCard
            {
                UserId = user.userId, CardToken = receipt.GetProperty("cardDetails").GetProperty("cardToken").GetString(), LastDigits = lastDigits, CardType = "Visa", IsDefault = isDefault,
                ConsumerReference = "consumer-" + user.userId, ConsumerToken = receipt.GetProperty("consumer").GetProperty("consumerToken").GetString(),
                TransactionDetails = new TransactionDetails { ReceiptId = receipt.GetProperty("receiptId").ToString(), PaymentReference = reference, Amount = 0.10m }
            }, CancellationToken.None).Wait();
            return receipt;
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
