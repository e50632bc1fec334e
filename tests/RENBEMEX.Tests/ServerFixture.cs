using System;
using System.Linq;
using System.Threading.Tasks;
using ChupacabraServer;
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
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
