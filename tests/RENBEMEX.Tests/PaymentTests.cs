using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ChupacabraServer;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Splat;
using Xunit;

namespace RENBEMEX.Tests
{
    [Collection("app")]
    public class PaymentTests
    {
        private readonly ServerFixture _server;

        public PaymentTests(ServerFixture server) => _server = server;

        private AppSession ToPayments(User user)
        {
            var app = new AppSession(_server).LogIn(user.email, "Passw0rd!");
            app.Phone.Tap("UserTap");
            app.Phone.WaitFor("Payment");
            app.Phone.Tap("OptionPayment");
            app.Phone.WaitFor("Add payment method");
            return app;
        }

        [Fact]
        public void ACardRegistrationTheCardServiceDeclinesSaysSoAndSavesNoCard()
        {
            var user = _server.NewUser();
            var app = ToPayments(user);

            app.Phone.Tap("TapAddPayment");
            app.Phone.WaitFor("Register a card");
            app.Phone.Tap("Pay");

            app.Phone.WaitFor("The card was declined");
            app.Phone.Tap("OK");
            var screen = app.Phone.WaitFor("--- UserPayments");
            Assert.DoesNotContain("****", screen);
            Assert.DoesNotContain(_server.Store.Seed.userCards, c => c.userId == user.userId);
        }

        [Fact]
        public void ACardRegistrationTheCardServicePaysSavesTheCardAsTheDefault()
        {
            var user = _server.NewUser();
            var app = ToPayments(user);

            app.Phone.Tap("TapAddPayment");
            app.Phone.WaitFor("Register a card");
            app.Phone.Type("Card number", "5500 0055 5555 5559");
            app.Standin("judo/approveNext");
            app.Phone.Tap("Pay");

            var screen = app.Phone.WaitFor("**** 5559");
            Assert.Contains("Mastercard", screen);
            Assert.Contains("Default card", screen);
            var card = Assert.Single(_server.Store.Seed.userCards, c => c.userId == user.userId);
            Assert.True(card.isDefault);
        }

        [Fact]
        public void AnotherCardBecomesTheDefaultAndACardIsRemoved()
        {
            var user = _server.NewUser();
            _server.SavedCard(user, "1111");
            _server.SavedCard(user, "2222", false);
            var app = ToPayments(user);
            app.Phone.WaitFor("**** 2222");

            app.Phone.Tap("off");
            Assert.True(SpinWait.SpinUntil(() => _server.Store.Seed.userCards.Single(c => c.userId == user.userId && c.isDefault).lastDigits == "2222", 10000));

            app.Phone.Tap("CloseSquared");
            app.Phone.WaitFor("Remove credit card?");
            app.Phone.Tap("Yes");
            Assert.True(SpinWait.SpinUntil(() => !app.Phone.Show().Contains("**** 1111"), 10000));
            var screen = app.Phone.Show();
            Assert.Contains("**** 2222", screen);
            Assert.Contains("Default card", screen);
            Assert.Equal("2222", _server.Store.Seed.userCards.Single(c => c.userId == user.userId).lastDigits);
        }

        /// <summary>The checkout's default card paid on the Judo page: declined, nothing confirmed; then paid, the order confirmed.</summary>
        [Fact]
        public async Task AnOrderPaidWithTheDefaultCardIsConfirmedOnlyOnceTheCardServicePays()
        {
            var user = _server.NewUser();
            _server.SavedCard(user, "1111");
            var app = new AppSession(_server);
            app.Standin($"cardPoints?email={user.email}&points=1000");
            var phone = app.LogIn(user.email, "Passw0rd!").Phone;
            Caller.OpenMenu(phone, "Riverside", "Riverside Cafe");
            Caller.AddToBasket(phone, "Bakery", "Croissant");
            phone.Tap("Collection");

            phone.WaitFor("Visa - **** 1111");
            phone.Tap("Visa - **** 1111");
            Assert.Contains("Amount: £1.40", phone.WaitFor("Card payment"));
            phone.Tap("Pay");
            phone.WaitFor("The card was declined");
            phone.Tap("OK");
            phone.WaitFor("--- CheckoutCollection");
            var checkoutId = Locator.Current.GetService<IBasketService>().OrderVerify.checkoutId;
            var client = _server.Client();
            await client.GetToken(user.email, "Passw0rd!", CancellationToken.None);
            var forged = new ApiOrderPayment { paymentGateway = "JUDO", paymentMethod = "CARD", result = "success", amount = 1.40m, transactionId = "7000000001", paymentId = "forged" };
            await Assert.ThrowsAnyAsync<Exception>(() => client.OrderConfirm(forged, checkoutId, CancellationToken.None));
            Assert.DoesNotContain(_server.Store.Orders, o => o.userId == user.userId);

            app.Standin("judo/approveNext");
            phone.Tap("Visa - **** 1111");
            phone.WaitFor("Card payment");
            phone.Tap("Pay");
            Assert.Contains("£1.40", phone.WaitFor("Total paid"));
            Assert.Single(_server.Store.Orders, o => o.userId == user.userId);
            Assert.True(_server.Store.CardPointsOf(user.userId) >= 1000);
        }

        /// <summary>The delivery checkout's default card paid on the JudoPay SDK's page the app opens: declined, nothing confirmed; then paid.</summary>
        [Fact]
        public async Task DeliveryOrdersPaidWithTheDefaultCardAreConfirmedOnlyOnceTheCardServicePays()
        {
            var user = _server.NewUser();
            _server.SavedCard(user, "1111");
            var client = _server.Client();
            await client.GetToken(user.email, "Passw0rd!", CancellationToken.None);
            await client.AddUserAddress(new List<PostAddUserAddress> { new PostAddUserAddress { name = "Desk", addressLine1 = "10 Market Street", postcode = "EC2V 6AA" } }, CancellationToken.None);
            var app = new AppSession(_server);
            var phone = app.LogIn(user.email, "Passw0rd!").Phone;
            Caller.OpenMenu(phone, "City Centre", null);
            Caller.AddToBasket(phone, "Lunch", "Chicken wrap");
            phone.Tap("Delivery");

            phone.WaitFor("Visa - **** 1111");
            phone.Tap("Visa - **** 1111");
            phone.WaitFor("Pay 4.50 GBP with Visa ending 1111");
            phone.Tap("PAY");
            phone.WaitFor("The card was declined");
            phone.Tap("OK");
            phone.Back();
            phone.WaitFor("--- CheckoutDelivery");
            Assert.DoesNotContain(_server.Store.Orders, o => o.userId == user.userId);

            app.Standin("judo/approveNext");
            phone.Tap("Visa - **** 1111");
            phone.WaitFor("Pay 4.50 GBP with Visa ending 1111");
            phone.Tap("PAY");
            phone.WaitFor("Thank you!");
            phone.Tap("My orders");
            phone.WaitFor("Your orders");
            phone.Tap("Today");
            Assert.Contains("Delivery", phone.WaitFor("City Centre - City Kitchen"));
            Assert.Single(_server.Store.Orders, o => o.userId == user.userId);
        }
    }
}
