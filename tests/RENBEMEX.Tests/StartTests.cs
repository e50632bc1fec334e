using Xunit;

namespace RENBEMEX.Tests
{
    [Collection("app")]
    public class StartTests
    {
        private readonly ServerFixture _server;

        public StartTests(ServerFixture server) => _server = server;

        [Fact]
        public void ANewUserGoesThroughTheStartScreensToLoginOrSignUp()
        {
            var app = new AppSession(_server);

            app.Phone.WaitFor("Get started");
            app.Phone.Tap("Get started");
            app.Phone.WaitFor("Order your favourite coffee");
            app.Phone.Tap("TapNext");
            app.Phone.WaitFor("Collect points");
            app.Phone.Tap("Skip");

            var screen = app.Phone.WaitFor("UserLoginOrSignUp");
            Assert.Contains("( Sign up )", screen);
            Assert.Contains("( Log in )", screen);
        }

        [Fact]
        public void AUserWhoseTokenIsCachedStartsAtHome()
        {
            var app = new AppSession(_server).LogIn("ana@renbemex.example", "Passw0rd!");
            var data = System.Environment.GetEnvironmentVariable("RENBEMEX_DATA_DIR");

            // The same install starts again: the cached token takes the user home.
            System.Environment.SetEnvironmentVariable("RENBEMEX_DATA_DIR", data);
            var again = StandInDevice.Program.StartApp();

            again.WaitFor("=== [Home]");
        }
    }
}
