using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.ViewModel;
using Newtonsoft.Json.Linq;
using Splat;
using StandInDevice;
using Xunit;

namespace RENBEMEX.Tests
{
    /// <summary>
    /// The library's ordering jobs this app shows no control for, run from their view models and features in
    /// the running app as a caller app that shows them would: favourite products, paying from the card's
    /// balance or charging a cost centre, a product's nutrition and allergens.
    /// </summary>
    [Collection("app")]
    public class LibraryOrderingJobTests
    {
        private const string Password = "S3cret!pw";
        private readonly ServerFixture _server;

        public LibraryOrderingJobTests(ServerFixture server) => _server = server;

        private Phone NewCustomer(string domain, double balance = 0)
        {
            var email = _server.NewUser($"job-{Guid.NewGuid():N}@{domain}", Password).email;
            var app = new AppSession(_server);
            app.Standin($"cardBalance?email={email}&amount={balance}");
            return app.LogIn(email, Password).Phone;
        }

        private int UserOf(Phone phone) => phone.Main.Run(() => Locator.Current.GetService<IUserService>().UserId);

        /// <summary>A croissant (£1.40 at the Riverside Cafe) in the basket, at its collection checkout.</summary>
        private static CheckoutCollectionViewModel CroissantCheckout(Phone phone)
        {
            Caller.OpenMenu(phone, "Riverside", "Riverside Cafe");
            Caller.AddToBasket(phone, "Bakery", "Croissant");
            phone.Tap("Collection");
            phone.WaitFor("Riverside Cafe");
            return Caller.Shown<CheckoutCollectionViewModel>(phone);
        }

        [Fact]
        public void AProductIsAFavouriteWithItsOptionsUntilTheMenuTakesItOff()
        {
            var phone = NewCustomer("favourites.test");
            var user = UserOf(phone);
            List<int> Favourite() => _server.Store.Seed.favourites.SingleOrDefault(f => f.userId == user && f.productId == 101)?.UserFavouriteProductOptions.Select(o => o.productOptionId).ToList();
            // A favourite from the kiosk's menu, which this site's menu does not hold.
            phone.Main.Run(() => Locator.Current.GetService<IChupacabraService>().AddToFavouriteProducts(new ApiAddFavouriteProduct { productId = 401 }, CancellationToken.None)).Wait();
            Caller.OpenMenu(phone, "Riverside", "Riverside Cafe");
            phone.Tap("Flat white");
            phone.WaitFor("Add 1 to basket");
            phone.Tap("Oat milk");

            Caller.Run(phone, Caller.Shown<ProductDetailViewModel>(phone).AddToFavourite);
            phone.WaitFor("Successfully added to your favourites list!");
            phone.Tap("Ok");
            Assert.Equal(new[] { 2 }, Favourite());

            // Another choice of options for it (PUT), then the menu's toggle takes it off.
            phone.Main.Run(() => Locator.Current.GetService<IFeatureBasketUpdateFavourite>().Execute(101, new List<int> { 2, 3 })).Wait();
            Assert.Equal(new[] { 2, 3 }, Favourite());
            phone.Tap("TapBack");
            phone.WaitFor("Flat white");
            var menu = Caller.Shown<TabOurMenuPreferredTimeMultiSelectorViewModel>(phone);
            Caller.Run(phone, menu.ModifyFavourite, 101);
            Caller.Until(() => Favourite() == null, "the favourite's removal");
            Caller.Until(() => phone.Main.Run(() => !Locator.Current.GetService<IBasketService>().IsInFavourites(101)), "the app's favourites");
        }

        [Fact]
        public void AnOrderIsPaidFromTheCardBalance()
        {
            var phone = NewCustomer("balance.test", 10);
            var checkout = CroissantCheckout(phone);
            Caller.Until(() => phone.Main.Run(() => checkout.CanPayWithBalance), "paying from the balance");
            Assert.Equal("Pay £1.40 from balance", phone.Main.Run(() => checkout.PayWithBalanceText));
            // The order is verified with the user read from the server when the cache has lost it.
            phone.Main.Run(() => Locator.Current.GetService<ICacheService>().Delete(Evvoto.Mobile.Core.CacheKeys.UserKey(UserOf(phone))));

            Caller.Run(phone, checkout.PayWithBalance);

            Assert.Contains("£1.40", phone.WaitFor("Total paid"));
            Assert.Equal(8.6, _server.Store.CardBalanceOf(UserOf(phone)), 2);
        }

        [Fact]
        public void AnOrderIsChargedToTheCostCentreChosen()
        {
            var phone = NewCustomer("renbemex.example");
            var checkout = CroissantCheckout(phone);

            Caller.Run(phone, checkout.GetCostCodes);
            Caller.Until(() => phone.Main.Run(() => checkout.CostCodes.Count) == 2, "the cost centres");
            phone.Main.Run(() => checkout.CostCode = checkout.CostCodes.Single(c => c.Code == "RBX-OPS-200"));
            Caller.Run(phone, checkout.PayWithCostCode);

            phone.WaitFor("Total paid");
            Assert.Equal(2, _server.Store.Orders.Single(o => o.userId == UserOf(phone)).costCentreId);
        }

        [Fact]
        public void AProductsNutritionAndAllergensShowOnItsPage()
        {
            var phone = NewCustomer("nutrition.test");
            CallerPage<ProductDetailNutritionViewModel>.Register(phone, null, ("Nutrition.Contains", null, "Description"));
            Caller.OpenMenu(phone, "Riverside", "Riverside Cafe");
            phone.Tap("Flat white");
            phone.WaitFor("Add 1 to basket");

            Caller.Push<ProductDetailNutritionViewModel>(phone);

            Assert.Contains("May contain almonds", phone.WaitFor("Contains milk"));
            var page = Caller.Shown<ProductDetailNutritionViewModel>(phone);
            Assert.Equal(("120 calories", "3.2%", "#FFFF00"), phone.Main.Run(() => (page.Calories, page.Nutrition.Fat.AmountDisplay, page.Nutrition.Fat.HexColor)));

            // The site's catalogue of nutrients and allergens.
            var products = phone.Main.Run(() => Locator.Current.GetService<IProductService>());
            phone.Main.Run(products.Init).Wait();
            Assert.Equal((6, 5), (products.Nutritions.Count, products.Allergens.Count));
        }
    }

    /// <summary>The rules the backend takes balance and cost-centre payments by.</summary>
    [Collection("server")]
    public class AccountPaymentRulesTests
    {
        private readonly ServerFixture _server;

        public AccountPaymentRulesTests(ServerFixture server) => _server = server;

        [Fact]
        public async Task TooLittleBalanceAndAnotherCompanysCostCentreAreRefused()
        {
            var user = _server.NewUser("buyer@acme.example", "S3cret!pw").userId;
            var client = _server.Client();
            await client.GetToken("buyer@acme.example", "S3cret!pw", CancellationToken.None);
            _server.Store.SetCardPoints(user, 0);
            _server.Store.Seed.cards.Single(c => c.userId == user).amount = 1;
            var croissant = new ApiOrderCheckoutPost
            {
                siteId = 1, locationId = 1, orderTypeId = 1, orderDate = DateTime.Today.AddMinutes((int)DateTime.Now.TimeOfDay.TotalMinutes + 5).ToString("o"),
                orderLines = new List<ApiOrderLines> { new ApiOrderLines { productId = 301, price = 1.90m, shortDescription = "Croissant" } }
            };
            var checkoutId = (string)JObject.Parse(await client.OrderVerify(croissant, 2, CancellationToken.None))["checkoutId"];

            var answer = await client.OrderConfirm(new ApiOrderPayment { paymentMethod = "BALANCE", paymentId = checkoutId }, checkoutId, CancellationToken.None);
            Assert.Contains("INSUFFICIENT_FUNDS", answer);
            Assert.Equal(1, _server.Store.CardBalanceOf(user));

            Assert.Contains("ACME-300", await client.GetCostCentreCodes(CancellationToken.None));
            var other = await Assert.ThrowsAsync<ChupacabraException>(() => client.OrderConfirm(new ApiOrderPayment { paymentMethod = "COSTCENTRE", costCentreId = 1, paymentId = checkoutId }, checkoutId, CancellationToken.None));
            Assert.Equal("COST_CENTRE_NOT_FOUND", other.Error.Code);
            Assert.Equal("[]", await client.GetMyOrders(CancellationToken.None));
        }
    }
}
