using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RENBEMEX.Tests
{
    /// <summary>
    /// The ordering jobs through the running app: location, site and VAT type, the menu at a collection
    /// time, a product into the basket, checkout for collection, at a table and for delivery, paid with
    /// points, the confirmation and the user's orders. The sites take orders all day, until 23:45.
    /// </summary>
    [Collection("app")]
    public class OrderingTests
    {
        private const string Password = "S3cret!pw";
        private readonly ServerFixture _server;

        public OrderingTests(ServerFixture server) => _server = server;

        /// <summary>A new user of the server, with these points on the card, logged in on a new phone.</summary>
        private AppSession NewCustomer(string email, double points)
        {
            _server.NewUser(email, Password);
            var app = new AppSession(_server);
            app.Standin($"cardPoints?email={email}&points={points}");
            return app.LogIn(email, Password);
        }

        [Fact]
        public void TheStepperTakesALocationSiteAndVatTypeAndTheMenuOpensAtTheTimeChosen()
        {
            var phone = new AppSession(_server).LogIn("ana@renbemex.example", "Passw0rd!").Phone;

            phone.Tap("Menu");
            phone.WaitFor("City Centre");
            phone.Tap("Riverside");
            phone.WaitFor("Riverside Deli");
            phone.Tap("TapBack");
            phone.WaitFor("City Centre");
            Caller.OpenMenu(phone, "Riverside", "Riverside Cafe");

            var screen = phone.WaitFor("Flat white");
            Assert.Contains("- Hot drinks", screen);
            Assert.Contains("- Bakery", screen);
            Assert.Contains("120 kcal", screen);
            Assert.Contains("£2.80", screen);
        }

        [Fact]
        public void AProductWithItsOptionsGoesIntoTheBasketAndOutAgain()
        {
            var phone = new AppSession(_server).LogIn("ana@renbemex.example", "Passw0rd!").Phone;
            Caller.OpenMenu(phone, "Riverside", "Riverside Cafe");

            phone.Tap("Flat white");
            phone.WaitFor("Add 1 to basket");
            phone.Tap("Oat milk");
            phone.Tap("Extra shot");
            phone.Tap("TapAdd");
            Assert.Contains("£7.40", phone.WaitFor("Add 2 to basket"));
            phone.Tap("Add 2 to basket");
            phone.WaitFor("View basket");
            phone.Tap("TapViewBasket");
            var basket = phone.WaitFor("70pts");
            Assert.Contains("+ Oat milk, Extra shot", basket);
            Assert.Contains("£7.40", basket);

            phone.Tap("TapRemoveItem");
            phone.WaitFor("remove this item");
            phone.Tap("Yes");
            phone.WaitFor("30pts");
            Assert.Contains("£3.70", phone.Show());
        }

        [Fact]
        public void TheCheckoutListsAFreeOptionChosenWithAProduct()
        {
            var phone = NewCustomer("free.option@ordering.test", 0).Phone;
            Caller.OpenMenu(phone, "Riverside", "Riverside Cafe");
            Caller.AddToBasket(phone, "Hot drinks", "Flat white");

            phone.Tap("Collection");
            Assert.DoesNotContain("Oat milk", phone.WaitFor("Whole milk"));
        }

        [Fact]
        public void ARequiredOptionNotChosenAndMoreItemsThanTheSiteTakesAreRefused()
        {
            var phone = new AppSession(_server).LogIn("ana@renbemex.example", "Passw0rd!").Phone;
            Caller.OpenMenu(phone, "Riverside", "Riverside Cafe");

            phone.Tap("Lunch");
            phone.WaitFor("Dips box");
            phone.Tap("Dips box");
            phone.WaitFor("Add 1 to basket");
            phone.Tap("Add 1 to basket");
            phone.WaitFor("Please select a minumum of 2 Dips");
            phone.Tap("OK");
            phone.Tap("TapBack");
            phone.WaitFor("Chicken wrap");
            phone.Tap("Chicken wrap");
            phone.WaitFor("Add 1 to basket");
            for (var i = 0; i < 9; i++)
                phone.Tap("TapAdd");

            Assert.Contains("Add 8 to basket", phone.Show());
        }

        [Fact]
        public void ACollectionOrderIsPaidWithPointsWhenTheCardHasEnoughAndShowsInMyOrders()
        {
            var app = NewCustomer("collect@ordering.test", 100);
            var phone = app.Phone;
            Caller.OpenMenu(phone, "Riverside", "Riverside Cafe");
            Caller.AddToBasket(phone, "Bakery", "Croissant");

            phone.Tap("Collection");
            Assert.DoesNotContain("with points", phone.WaitFor("Riverside Cafe"));
            app.Standin("cardPoints?email=collect@ordering.test&points=1000");
            phone.Tap("TapBack");
            phone.WaitFor("Order notes");
            phone.Tap("Collection");
            phone.WaitFor("Pay £1.40 with points");
            phone.Tap("Pay £1.40 with points");
            Assert.Contains("£1.40", phone.WaitFor("Total paid"));
            Assert.Equal(860, _server.Store.CardPointsOf(_server.Store.FindUser("collect@ordering.test").userId));
            // The order is for the collection time shown, in this phone's time zone.
            Assert.Equal(new TimeSpan(23, 45, 0), _server.Store.Orders.Single(o => o.userId == _server.Store.FindUser("collect@ordering.test").userId).orderDate.TimeOfDay);

            phone.Tap("My order");
            phone.WaitFor("Order details");
            phone.WaitFor("Croissant");
            phone.Tap("TapBack");
            Caller.OpenMenu(phone, "Riverside", "Riverside Cafe");
            phone.Tap("My orders");
            phone.WaitFor("Your orders");
            phone.Tap("Today");
            phone.WaitFor("Riverside - Riverside Cafe");
            phone.Tap("Riverside - Riverside Cafe");
            phone.WaitFor("Order details");
            phone.WaitFor("Croissant");
        }

        [Fact]
        public void ATableOrderCarriesItsTableNumber()
        {
            var phone = NewCustomer("table@ordering.test", 1000).Phone;
            Caller.OpenMenu(phone, "Riverside", "Riverside Deli", "Eat in");
            Caller.AddToBasket(phone, "Hot drinks", "Breakfast tea");

            phone.Tap("Table service");
            phone.WaitFor("Set table number");
            phone.Type("TableNumber", "12");
            phone.Tap("Set table number");
            phone.WaitFor("Table 12");
            phone.Tap("Pay £1.80 with points");
            phone.WaitFor("Total paid");
            phone.Tap("My order");

            phone.WaitFor("Order details");
            phone.WaitFor("Table 12");
        }

        [Fact]
        public async Task ADeliveryOrderIsPaidOnItsOwnCheckoutAndShowsInMyOrders()
        {
            var app = NewCustomer("deliver@ordering.test", 1000);
            var client = _server.Client();
            await client.GetToken("deliver@ordering.test", Password, CancellationToken.None);
            await client.AddUserAddress(new List<PostAddUserAddress> { new PostAddUserAddress { name = "Desk", addressLine1 = "10 Market Street", postcode = "EC2V 6AA" } }, CancellationToken.None);
            var phone = app.Phone;
            Caller.OpenMenu(phone, "City Centre", null);
            Caller.AddToBasket(phone, "Lunch", "Chicken wrap");

            phone.Tap("Delivery");
            Assert.Contains("Desk", phone.WaitFor("Pay £4.50 with points"));
            phone.Tap("Pay £4.50 with points");
            phone.WaitFor("Thank you!");
            phone.Tap("My orders");
            phone.WaitFor("Your orders");
            phone.Tap("Today");

            Assert.Contains("Delivery", phone.WaitFor("City Centre - City Kitchen"));
        }
    }

    /// <summary>The rules the backend checks a basket and its payment against.</summary>
    [Collection("server")]
    public class OrderingRulesTests
    {
        private readonly ServerFixture _server;

        public OrderingRulesTests(ServerFixture server) => _server = server;

        private async Task<IChupacabraService> Customer(string email, double points)
        {
            var user = _server.NewUser(email, "S3cret!pw");
            var client = _server.Client();
            await client.GetToken(email, "S3cret!pw", CancellationToken.None);
            _server.Store.SetCardPoints(user.userId, points);
            return client;
        }

        /// <summary>Croissants (1.90, 0.50 off at this site) for collection at the Riverside Cafe.</summary>
        private static ApiOrderCheckoutPost Croissants(int count, DateTime time) => new ApiOrderCheckoutPost
        {
            siteId = 1, locationId = 1, orderTypeId = 1, orderDate = time.ToString("o"),
            orderLines = Enumerable.Range(0, count).Select(_ => new ApiOrderLines { productId = 301, price = 1.90m, shortDescription = "Croissant" }).ToList()
        };

        private static DateTime Soon => DateTime.Today.AddMinutes((int)DateTime.Now.TimeOfDay.TotalMinutes + 5);

        [Fact]
        public async Task PayingWithTooFewPointsIsRefusedAndTakesNone()
        {
            var client = await Customer("few.points@ordering.test", 100);
            var checkoutId = (string)JObject.Parse(await client.OrderVerify(Croissants(1, Soon), 2, CancellationToken.None))["checkoutId"];

            var answer = await client.OrderConfirm(new ApiOrderPayment { paymentMethod = "POINTS", paymentId = checkoutId }, checkoutId, CancellationToken.None);

            Assert.Contains("INSUFFICIENT_POINTS", answer);
            Assert.Equal(100, _server.Store.CardPointsOf(_server.Store.FindUser("few.points@ordering.test").userId));
            Assert.Equal("[]", await client.GetMyOrders(CancellationToken.None));
        }

        [Fact]
        public async Task APastOrFullCollectionTimeAndTooManyItemsAreRefused()
        {
            var client = await Customer("slots@ordering.test", 0);
            var slot = new ApiTimeSlot { productId = new[] { 301 }, timeSlot = Soon.ToUniversalTime().ToString("HH:mm"), numberItems = 8 };

            Assert.Equal("[]", await client.IsTimeSlotAvailable(slot, 1, CancellationToken.None));
            slot.numberItems = 9;
            Assert.NotEqual("[]", await client.IsTimeSlotAvailable(slot, 1, CancellationToken.None));
            var past = await Assert.ThrowsAsync<ChupacabraException>(() => client.OrderVerify(Croissants(1, Soon.AddDays(-1)), 2, CancellationToken.None));
            Assert.Equal("SLOT_UNAVAILABLE", past.Error.Code);
            var tooMany = await Assert.ThrowsAsync<ChupacabraException>(() => client.OrderVerify(Croissants(9, Soon), 2, CancellationToken.None));
            Assert.Equal("TOO_MANY_ITEMS", tooMany.Error.Code);
        }
    }
}
