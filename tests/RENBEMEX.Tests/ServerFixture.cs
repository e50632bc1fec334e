using System;
using System.Linq;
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

        /// <summary>A card the user registered with the card payment service earlier, and saved.</summary>
        public void SavedCard(User user, string lastDigits, bool isDefault = true)
        {
            lock (Store.Lock)
            {
                var receipt = new JudoReceipt
                {
                    receiptId = 8000000000 + Store.Seed.judo.receipts.Count, registration = true, yourConsumerReference = "consumer-" + user.userId,
                    consumerToken = "token-" + user.userId, cardToken = Guid.NewGuid().ToString("N"), cardLastfour = lastDigits, cardType = 1
                };
                Store.Seed.judo.receipts.Add(receipt);
                Store.Seed.userCards.Add(new UserCard
                {
                    cardId = Store.NextId(Store.Seed.userCards, c => c.cardId), userId = user.userId, cardToken = receipt.cardToken, lastDigits = lastDigits,
                    cardType = "Visa", isDefault = isDefault, consumerReference = receipt.yourConsumerReference, consumerToken = receipt.consumerToken, receiptId = receipt.receiptId
                });
            }
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
