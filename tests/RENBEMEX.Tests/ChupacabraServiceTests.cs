using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RENBEMEX.Tests
{
    [Collection("server")]
    public class ChupacabraServiceTests
    {
        private readonly ServerFixture _server;

        public ChupacabraServiceTests(ServerFixture server) => _server = server;

        private static RegisterUserRequest NewUser(string email) => new RegisterUserRequest
        {
            login = email, email = email, password = "S3cret!pw", firstName = "Kim", lastName = "Ode",
            dateOfBirth = "1990-04-01", gender = "U", agreedTerms = true
        };

        [Fact]
        public async Task NewUserRegistersLogsInAndReadsItselfBack()
        {
            var client = _server.Client();
            await client.Register(NewUser("kim@example.test"), CancellationToken.None);
            string saved = null;
            client.Saver = json => saved = json;

            var token = JObject.Parse(await client.GetToken("kim@example.test", "S3cret!pw", CancellationToken.None));
            var user = JObject.Parse(await client.GetCurrentUser(CancellationToken.None));

            Assert.False(string.IsNullOrEmpty((string)token["access_token"]));
            Assert.Equal(saved, token.ToString(Newtonsoft.Json.Formatting.None));
            Assert.Equal("kim@example.test", (string)user["email"]);
            Assert.Equal("Kim", (string)user["firstName"]);
        }

        [Fact]
        public async Task LoginFailuresRaiseTheExceptionsTheirCallersCatch()
        {
            var client = _server.Client();
            await Assert.ThrowsAsync<ChupacabraUserIdNotFoundOrInvalid>(() => client.GetToken("ana@renbemex.example", "wrong", CancellationToken.None));
            await Assert.ThrowsAsync<ChupacabraUserNotFoundException>(() => client.GetToken("nobody@example.test", "x", CancellationToken.None));
            await Assert.ThrowsAsync<ChupacabraUserNeedActivationException>(() => client.GetToken("new@renbemex.example", "Passw0rd!", CancellationToken.None));
            await Assert.ThrowsAsync<ChupacabraUserExistsException>(() => client.Register(NewUser("ana@renbemex.example"), CancellationToken.None));
        }

        [Fact]
        public async Task AnExpiredTokenIsRefreshedThroughTheRewrittenRefreshCall()
        {
            var client = _server.Client();
            await client.GetToken("ana@renbemex.example", "Passw0rd!", CancellationToken.None);
            string saved = null;
            client.Saver = json => saved = json;
            using (var http = new HttpClient())
                (await http.PostAsync(_server.Url + "/standin/expireTokens", null)).EnsureSuccessStatusCode();

            var user = JObject.Parse(await client.GetCurrentUser(CancellationToken.None));

            Assert.Equal("ana@renbemex.example", (string)user["email"]);
            Assert.NotNull(saved);
        }

        [Fact]
        public async Task WithoutValidClientCredentialsNothingIsAnswered()
        {
            var other = Evvoto.Mobile.Core.Crypto.Crypto.Encrypting("someone|else", ServerFixture.Passphrase);
            var client = new ChupacabraService().Init(other, "18", "2", _server.Url);

            var error = await Assert.ThrowsAsync<ChupacabraException>(() => client.GetToken("ana@renbemex.example", "Passw0rd!", CancellationToken.None));
            Assert.Equal("INVALID_CLIENT", error.Error.Code);
        }
    }
}
