using System;
using System.IO;
using System.Linq;
using Xunit;

namespace RENBEMEX.Tests
{
    [Collection("app")]
    public class LoyaltyTests
    {
        private readonly ServerFixture _server;

        public LoyaltyTests(ServerFixture server) => _server = server;

        [Fact]
        public void AFirstLoginGivesTheUserACardWithTheWelcomeBonus()
        {
            var user = _server.NewUser();

            var app = new AppSession(_server).LogIn(user.email, "Passw0rd!");

            var screen = app.Phone.WaitFor("50 points");
            Assert.Contains("or £0.50", screen);
            Assert.Single(_server.Store.Seed.cards, c => c.userId == user.userId);
        }

        [Fact]
        public void TheMemberCardShowsTheCardsCodeToScan()
        {
            var app = new AppSession(_server).LogIn("ana@renbemex.example", "Passw0rd!");
            app.Phone.WaitFor("250 points");

            app.Phone.Tap("MemberCardTap");

            var screen = app.Phone.WaitFor("[QR code: ");
            var code = _server.Store.Seed.cardCodes.Single(c => c.cardId == 1).code;
            Assert.Contains($"[QR code: {code}]", screen);
            app.Phone.Tap("Done");
            app.Phone.WaitFor("--- TabLoyalty");
        }

        [Fact]
        public void AChosenLocationShowsOnTheLoyaltyTabAndKeepsItsOffers()
        {
            var app = new AppSession(_server).LogIn("ana@renbemex.example", "Passw0rd!");
            app.Phone.WaitFor("Waiting for data");

            app.Phone.Tap("LocationSelector");
            app.Phone.WaitFor("City Centre");
            app.Phone.Tap("City Centre");

            app.Phone.WaitFor("--- TabLoyalty");
            app.Phone.WaitFor("City Centre");
            app.Phone.Tap("Offers");
            var offers = app.Phone.WaitFor("Lunch club");
            Assert.DoesNotContain("Coffee card", offers);
        }

        [Fact]
        public void TheOffersTabShowsTheOffersAndTheCardsProgress()
        {
            var app = new AppSession(_server).LogIn(_server.NewUser().email, "Passw0rd!");
            app.Phone.WaitFor("50 points");

            app.Phone.Tap("Offers");

            var screen = app.Phone.WaitFor("Lunch club");
            Assert.Contains("Welcome gift", screen);
            Assert.Contains("Free refill", screen);
            Assert.Contains("Coffee card", screen);
            Assert.Contains("6 more to go", screen);
        }

        [Fact]
        public void TheHistoryListsTheCardsTransactionsOfThePeriodChosen()
        {
            var app = new AppSession(_server).LogIn("ben@renbemex.example", "Passw0rd!");
            app.Phone.Tap("UserTap");
            app.Phone.WaitFor("Transaction history");
            app.Phone.Tap("Transaction history");

            // Ben's last purchase is 40 days old: nothing in the last month.
            app.Phone.WaitFor("You have no transactions yet.");
            app.Phone.Tap("3 months");
            var threeMonths = app.Phone.WaitFor("£0.50");
            Assert.DoesNotContain("£4.50", threeMonths);
            app.Phone.Tap("1 year");
            var year = app.Phone.WaitFor("£4.50");
            Assert.Contains("Points earned: 50", year);
        }

        [Fact]
        public void FeedbackIsSentOnlyWithAMessageOfTheTypeChosen()
        {
            var app = new AppSession(_server).LogIn("ana@renbemex.example", "Passw0rd!");
            app.Phone.Tap("Services");
            app.Phone.WaitFor("Get in touch with us");
            app.Phone.Tap("TapFeedback");
            app.Phone.WaitFor("[PickerMask: Food and drink]");
            var sent = _server.Store.Seed.feedbacks.Count;

            app.Phone.Tap("SUBMIT");
            Assert.DoesNotContain("***", app.Phone.Show());
            Assert.Equal(sent, _server.Store.Seed.feedbacks.Count);

            app.Phone.Tap("PickerMask");
            app.Phone.Tap("Service");
            var message = "Great soup " + Guid.NewGuid().ToString("N");
            app.Phone.Type("Message", message);
            app.Phone.Tap("SUBMIT");
            app.Phone.WaitFor("Thank you for your feedback.");
            app.Phone.Tap("OK");
            app.Phone.WaitFor("Get in touch with us");
            var feedback = _server.Store.Seed.feedbacks.Single(f => f.body == message);
            Assert.Equal(("ana@renbemex.example", 2), (feedback.email, feedback.feedbackTypeId));
        }

        [Fact]
        public void TheWebPagesOpenInTheBrowser()
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                var app = new AppSession(_server).ToLoginOrSignUp();
                app.Phone.Tap("Sign up");
                app.Phone.WaitFor("Privacy Policy");
                app.Phone.Tap("TapTermsAndConditions");
                app.Phone.Tap("TapPolicy");
                app.Phone.Back();
                app.Phone.WaitFor("UserLoginOrSignUp");
                app.TryLogIn("ana@renbemex.example", "Passw0rd!");
                app.Phone.WaitFor("=== [Home]");
                app.Phone.Tap("Services");
                app.Phone.WaitFor("Get in touch with us");
                app.Phone.Tap("TapSite");
                app.Phone.Tap("TapWeekly");
                app.Phone.Tap("Home");
                app.Phone.Tap("UserTap");
                app.Phone.WaitFor("Terms and conditions");
                app.Phone.Tap("Help");
                app.Phone.Tap("Terms and conditions");
                app.Phone.Show();
            }
            finally
            {
                Console.SetOut(console);
            }

            var opened = output.ToString().Split('\n').Where(l => l.StartsWith("[browser] ")).Select(l => l.Substring(10).Trim());
            Assert.Equal(new[]
            {
                "https://app.example/terms-and-conditions/", "https://app.example/terms-and-conditions/",
                "https://cafe-site.example/", "https://cafe-site.example/index.php/menu/",
                "https://support.example/index.php/help/", "https://app.example/terms-and-conditions/"
            }, opened);
        }
    }
}
