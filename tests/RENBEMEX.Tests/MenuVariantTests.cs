using System;
using System.Linq;
using Evvoto.Mobile.Builder;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using Splat;
using StandInDevice;
using Xamarin.Forms;
using Xunit;

namespace RENBEMEX.Tests
{
    /// <summary>
    /// The menu sources the builder offers (each a BuildApp call, another menu feature) and the menu screens
    /// of other apps, run in the running app on the Riverside Kiosk: hot drinks all day, breakfast from 07:00
    /// to 10:30, a weekend brunch.
    /// </summary>
    [Collection("app")]
    public class MenuVariantTests
    {
        private readonly ServerFixture _server;

        public MenuVariantTests(ServerFixture server) => _server = server;

        /// <summary>Today, numbered as the seed's category days are: 1 Monday ... 7 Sunday.</summary>
        private static int Today => DateTime.Today.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)DateTime.Today.DayOfWeek;

        /// <summary>Opens the category on these days only while the test runs.</summary>
        private Action OpenOn(string category, params int[] days)
        {
            var shown = _server.Store.Seed.menuCategories.Single(c => c.description == category);
            var before = shown.days;
            shown.days = days.ToList();
            return () => shown.days = before;
        }

        private Phone LoggedIn(params string[] buildAppCalls) => new AppSession(_server, Program.Calls(buildAppCalls)).LogIn("ana@renbemex.example", "Passw0rd!").Phone;

        [Theory]
        [InlineData(nameof(BuildApp.UseFullMenuWithHiddenCategoriesByDay), "Porridge", false)]
        [InlineData(nameof(BuildApp.UsePreferredTimeCollection), null, true)]
        [InlineData(nameof(BuildApp.UseFullMenuWithCategoryTimings), "Porridge", true)]
        [InlineData(nameof(BuildApp.UseDayMenuWithHiddenCategoriesByDay), null, false)]
        [InlineData(nameof(BuildApp.UseFullMenuWithNoPreferredTimeSelection), null, false)]
        public void EachMenuSourceShowsTheKioskAtLastOrdersItsOwnWay(string buildAppCall, string breakfast, bool brunchShown)
        {
            var restore = OpenOn("Weekend brunch", Enumerable.Range(1, 7).Where(d => d != Today).ToArray());
            try
            {
                var phone = LoggedIn(buildAppCall);
                Caller.OpenMenu(phone, "Riverside", "Riverside Kiosk");

                var screen = phone.WaitFor("Flat white");
                Assert.Contains("120 kcal", screen);
                Assert.Equal(brunchShown, screen.Contains("Weekend brunch"));
                phone.Tap("Breakfast");
                if (breakfast != null)
                {
                    phone.WaitFor(breakfast);
                    return;
                }
                // Closed at that time: the category's times show instead of its products.
                var menu = Caller.Shown<TabOurMenuPreferredTimeMultiSelectorViewModel>(phone);
                Caller.Until(() => phone.Main.Run(() => menu.ShowMenuCategoryInformation), "the breakfast times");
                Assert.Equal("07:00 - 10:30", phone.Main.Run(() => menu.MenuCategoryTimes.AvailibilityCollectionTimes.Select(t => t.AvailabilityTime).Distinct().Single()));
                Assert.DoesNotContain("Porridge", phone.Show());
            }
            finally
            {
                restore();
            }
        }

        [Fact]
        public void TheMenuTabWithoutTimesAsksForTheSiteAndListsItsWholeMenu()
        {
            var phone = LoggedIn();
            CallerPage<TabOurMenuViewModel>.Register(phone, "LoadMenu", ("Categories", "SelectedCategory", "Description"), ("Products", "SelectedProduct", "Description"));

            Caller.Push<TabOurMenuViewModel>(phone);
            Caller.Step(phone, "Riverside", "Riverside Kiosk", "Take away");

            Assert.Contains("Breakfast", phone.WaitFor("Flat white"));
            phone.Tap("Breakfast");
            phone.WaitFor("Porridge");
            phone.Tap("Porridge");
            phone.WaitFor("Add 1 to basket");
        }

        [Fact]
        public void TheCurrentTimeMenuLoadsTheMenuOfNow()
        {
            var phone = LoggedIn();
            Caller.ChooseSite(phone, "Riverside", "Riverside Kiosk");
            // Shown, it reloads (its ViewMyOrders): the menu at the present time, no time is chosen.
            CallerPage<TabOurMenuCurrentTimeMultiSelectorViewModel>.Register(phone, "ViewMyOrders", ("Categories", "SelectedCategory", "Description"), ("Products", "SelectedProduct", "Description"));

            Caller.Push<TabOurMenuCurrentTimeMultiSelectorViewModel>(phone);

            phone.WaitFor("Breakfast");
            phone.WaitFor("Flat white");
            var menu = Caller.Shown<TabOurMenuCurrentTimeMultiSelectorViewModel>(phone);
            Assert.InRange(phone.Main.Run(() => menu.SelectedTime), DateTime.Now.AddMinutes(-1), DateTime.Now);
            Caller.Run(phone, menu.ConfigureCategoryProducts, phone.Main.Run(() => menu.Categories.Single(c => c.Description == "Breakfast")));

            phone.WaitFor("Porridge");
        }

        [Fact]
        public void ThePreferredTimeMenuLoadsTheMenuAtTheTimePicked()
        {
            var phone = LoggedIn();
            CallerPage<TabOurMenuPreferredTimeViewModel>.Register(phone, "LoadMenu", ("Categories", "SelectedCategory", "Description"), ("Products", "SelectedProduct", "Description"));
            Caller.Push<TabOurMenuPreferredTimeViewModel>(phone);
            Caller.Step(phone, "Riverside", "Riverside Kiosk", "Take away");
            var menu = Caller.Shown<TabOurMenuPreferredTimeViewModel>(phone);
            Caller.Until(() => phone.Main.Run(() => menu.ShowTimeSelector), "the times");

            var last = phone.Main.Run(() => menu.Times.Last());
            Caller.Run(phone, menu.SelectPreferredTime, last);

            phone.WaitFor("Flat white");
            Assert.Equal(last.ToShortTimeString(), phone.Main.Run(() => Locator.Current.GetService<IBasketService>().PreferredTime));
            Assert.False(phone.Main.Run(() => menu.ShowTimeSelector));
        }

        [Fact]
        public void ADeliveryDateAndCategoryOpenTheMenuOfThatWeekday()
        {
            // Breakfast is served on another weekday than the one delivered on, the brunch on that one.
            var restoreBreakfast = OpenOn("Breakfast", Today % 7 + 1);
            var restoreBrunch = OpenOn("Weekend brunch", Today);
            try
            {
                var phone = LoggedIn(nameof(BuildApp.UseFullMenuWithCategoryTimings));
                Caller.ChooseSite(phone, "Riverside", "Riverside Kiosk");
                CallerPage<DeliveryDateSelectorViewModel>.Register(phone, "Load", ("DeliveryDates", "SelectedDate", "DisplayDate"));
                CallerPage<DeliveryCategorySelectorViewModel>.Register(phone, "Load", ("DetailedCategories", "SelectedCategory", "Description"));
                CallerPage<TabOurMenuPreferredDateSelectorViewModel>.Register(phone, "LoadMenu", ("Categories", "SelectedCategory", "Description"), ("Products", "SelectedProduct", "Description"));
                Caller.Push<DeliveryDateSelectorViewModel>(phone);

                // The first date a week ahead or more: the same weekday, next week.
                var dates = Caller.Shown<DeliveryDateSelectorViewModel>(phone);
                phone.WaitFor(DateTime.Today.AddDays(7).ToString("dddd, dd MMMM"));
                Caller.Run(phone, dates.GoToCategorySelection);
                phone.WaitFor("Breakfast");
                phone.Tap("Weekend brunch");

                var screen = phone.WaitFor("Eggs royale");
                Assert.Contains("Hot drinks", screen);
                Assert.DoesNotContain("Breakfast", screen);
            }
            finally
            {
                restoreBreakfast();
                restoreBrunch();
            }
        }

        [Fact]
        public void AnOrderDateOpensTheWholeMenuInOneList()
        {
            var phone = LoggedIn();
            Caller.ChooseSite(phone, "Riverside", "Riverside Kiosk");
            CallerPage<OrderDateSelectorViewModel>.Register(phone, "Load", ("DeliveryDates", "SelectedDate", "DisplayDate"));
            CallerPage<TabOurMenuPreferredOrderDateSelectorViewModel>.Register(phone, "LoadMenu", ("Products", "SelectedProduct", "Description"));
            Caller.Push<OrderDateSelectorViewModel>(phone);
            var dates = Caller.Shown<OrderDateSelectorViewModel>(phone);
            var tomorrow = DateTime.Now.AddDays(1).ToString("dd MMMM yyyy");
            phone.WaitFor(tomorrow);
            phone.Tap(tomorrow);

            Caller.Run(phone, dates.GoToMenu);

            Assert.Contains("Flat white", phone.WaitFor("Porridge"));
            var menu = Caller.Shown<TabOurMenuPreferredOrderDateSelectorViewModel>(phone);
            Assert.Equal(DateTime.Today.AddDays(1), phone.Main.Run(() => menu.SelectedDate.Date));
            phone.Tap("Porridge");
            phone.WaitFor("Add 1 to basket");
        }

        [Fact]
        public void UseHardcodedMenuShowsTheShippedMenuBeforeLoggingInAndLeadsToSigningUp()
        {
            var phone = new AppSession(_server, b => b.UseHardcodedMenu()).Phone;
            phone.WaitFor("Get started");
            phone.Main.Run(() =>
            {
                Locator.CurrentMutable.Register(() => new PublicProductDetail(), typeof(IViewFor<PublicProductDetailViewModel>));
                Application.Current.MainPage.Navigation.PushAsync(new PublicOurMenu(MenuFor.AlviNex));
            });

            Assert.Contains("£1.40", phone.WaitFor("Espresso Single"));
            phone.Tap("Pastries");
            phone.WaitFor("Pain au chocolat");
            phone.Tap("Pain au chocolat");
            Assert.Contains("£1.80", phone.WaitFor("Sign up"));
            phone.Tap("Sign up");
            phone.WaitFor("--- UserLoginOrSignUp");
        }
    }
}
