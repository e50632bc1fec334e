using System;
using System.IO;
using System.Net.Http;
using Evvoto.Mobile.Builder;
using StandInDevice;
using Xunit;

namespace RENBEMEX.Tests
{
    /// <summary>
    /// A fresh install of the real app on a new stand-in phone, pointed at the stand-in backend the way the
    /// README's start command points it: the settings are environment variables, and each session gets
    /// its own app data folder.
    /// </summary>
    public class AppSession
    {
        public Phone Phone { get; }
        public ServerFixture Server { get; }

        /// <param name="build">A caller app's own BuildApp calls, made after the app's.</param>
        public AppSession(ServerFixture server, Action<BuildApp> build = null)
        {
            Server = server;
            Environment.SetEnvironmentVariable("RENBEMEX_API_URL", server.Url);
            Environment.SetEnvironmentVariable("RENBEMEX_API_CONNECTION", server.Connection);
            Environment.SetEnvironmentVariable("RENBEMEX_JUDO_WEB_URL", server.Url + "/judo");
            Environment.SetEnvironmentVariable("RENBEMEX_JUDO_ENVIRONMENT_URL", server.Url + "/judo/");
            Environment.SetEnvironmentVariable("RENBEMEX_JUDO_PAGE_URL", server.Url + "/judo/DoPayment?r=");
            Environment.SetEnvironmentVariable("RENBEMEX_JUDO_GATEWAY", server.JudoGateway);
            Environment.SetEnvironmentVariable("RENBEMEX_JUDO_MERCHANT_ID", server.Store.Seed.judo.judoId);
            Environment.SetEnvironmentVariable("RENBEMEX_JUDO_QUERY_KEY", server.Store.Seed.judo.queryKey);
            Environment.SetEnvironmentVariable("RENBEMEX_DATA_DIR", Path.Combine(Path.GetTempPath(), "renbemex-phone-" + Guid.NewGuid().ToString("N")));
            Phone = Program.StartApp(build);
        }

        /// <summary>From the first start to the login-or-sign-up screen, as a new user goes.</summary>
        public AppSession ToLoginOrSignUp()
        {
            Phone.WaitFor("Get started");
            Phone.Tap("Get started");
            Phone.WaitFor("Skip");
            Phone.Tap("Skip");
            Phone.WaitFor("Log in");
            return this;
        }

        /// <summary>Logs in from the start and waits for the home tabs.</summary>
        public AppSession LogIn(string email, string password)
        {
            ToLoginOrSignUp().TryLogIn(email, password);
            Phone.WaitFor("=== [Home]");
            return this;
        }

        /// <summary>From the login-or-sign-up screen: the login form filled in and sent.</summary>
        public AppSession TryLogIn(string email, string password)
        {
            Phone.Tap("Log in");
            Phone.WaitFor("Forgot password");
            Phone.Type("Email", email);
            Phone.Type("Password", password);
            Phone.Tap("Log in");
            return this;
        }

        public void Standin(string control)
        {
            using (var http = new HttpClient())
                http.PostAsync(Server.Url + "/standin/" + control, null).Result.EnsureSuccessStatusCode();
        }
    }

    /// <summary>App tests share static state (the Xamarin.Forms application, Splat's locator), so they run one at a time.</summary>
    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<ServerFixture>
    {
    }
}
