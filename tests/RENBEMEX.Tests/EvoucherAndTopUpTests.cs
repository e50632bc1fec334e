using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using ChupacabraServer;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Services;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.ViewModel.Payments;
using Evvoto.Mobile.JudoPay;
using JudoDotNetXamarin;
using JudoPayDotNet.Enums;
using JudoPayDotNet.Models;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using Xunit;

namespace RENBEMEX.Tests
{
    /// <summary>
    /// The library jobs this app shows no screen for, run in the app as a caller app would run them: it hands in
    /// the e-voucher merchant through BuildApp and has a page for each of their view models (CallerPage), which the
    /// app's navigation pushes; the test runs the view models' commands as the pages' controls would.
    /// </summary>
    [Collection("app")]
    public class EvoucherAndTopUpTests
    {
        private readonly ServerFixture _server;

        public EvoucherAndTopUpTests(ServerFixture server) => _server = server;

        private class EvoucherMerchant : IPaymentEvoucherConfiguration
        {
            public bool IsLive => false;
            public string MerchantId { get; set; }
            public string Gateway { get; set; }
        }

        private static readonly Type[] CallerViewModels =
        {
            typeof(EvoucherPurchaseAndReedemViewModel), typeof(EvoucherPurchaseViewModel), typeof(EvoucherSummaryViewModel),
            typeof(EvoucherOrderPaidViewModel), typeof(EvoucherMyTicketsViewModel), typeof(EvoucherMyTripsViewModel),
            typeof(EvoucherQrCodeViewModel), typeof(UserPaymentsEvoucherViewModel), typeof(EvoucherPermissionsViewModel),
            typeof(EvoucherEmailInitialLoadViewModel), typeof(EvoucherIntermediateLoadViewModel), typeof(EvoucherAdminViewModel),
            typeof(EvoucherAdminScanResultViewModel), typeof(EvoucherAdminOptionsViewModel), typeof(LoyaltyUserTopUpViewModel),
            typeof(LoyaltyUserTabTopUpViewModel)
        };

        /// <summary>The app started with a caller app's additions (and its configuration, if it has its own), and the user logged in.</summary>
        private AppSession CallerApp(User user, Func<object> configuration = null)
        {
            return new AppSession(_server, build =>
            {
                if (configuration != null)
                    build.Configuration(configuration);
                build.PaymentEvoucherConfiguration(() => new EvoucherMerchant { MerchantId = _server.Store.Seed.judo.judoId, Gateway = _server.JudoGateway });
                foreach (var viewModel in CallerViewModels)
                {
                    var page = typeof(CallerPage<>).MakeGenericType(viewModel);
                    Locator.CurrentMutable.Register(() => Activator.CreateInstance(page), typeof(IViewFor<>).MakeGenericType(viewModel));
                }
            }).LogIn(user.email, "Passw0rd!");
        }

        /// <summary>
        /// An e-voucher of the first kind on sale, bought earlier (the backend's /newEvoucher) and paid with a saved card
        /// (the gateway, then /completeTransaction): its card holds all its tickets.
        /// </summary>
        private Card PaidVoucher(User user)
        {
            var type = _server.Store.Seed.evoucherTypes[0];
            var registration = _server.SavedCard(user, "4444");
            var client = _server.Client();
            client.GetToken(user.email, user.password, CancellationToken.None).Wait();
            var bought = client.NewEvoucher(new List<Evvoto.Chupacabra.Models.Request.ApiEvoucherNew> { new Evvoto.Chupacabra.Models.Request.ApiEvoucherNew { cardTypeId = type.cardTypeId, amount = (float)type.configuration.price, message = type.configuration.description, agreedTC = true } }, CancellationToken.None).Result;
            var transactionRef = JsonConvert.DeserializeObject<List<ApiEvoucherNew>>(bought).Single().evoucher.transactionRef;
            var payment = _server.JudoTransaction("payments", user, new
            {
                yourPaymentReference = transactionRef, amount = type.configuration.price,
                cardToken = registration.GetProperty("cardDetails").GetProperty("cardToken").GetString(), consumerToken = registration.GetProperty("consumer").GetProperty("consumerToken").GetString()
            });
            client.EvoucherCompleteTransaction(new Evvoto.Chupacabra.Models.Request.PostEvoucherCompleteTransaction
            {
                transactionRef = transactionRef, paymentId = payment.GetProperty("receiptId").ToString(), result = "SUCCESS", amount = type.configuration.price
            }, CancellationToken.None).Wait();
            return _server.Store.Seed.cards.Single(c => c.cardId == _server.Store.Seed.evouchers.Single(v => v.transactionRef == transactionRef).cardId);
        }

        /// <summary>The QR code the buyer's app shows for the card (EvoucherQrCodeViewModel's payload), made some minutes ago.</summary>
        private static string QrCode(Card card, double minutesAgo)
            => JsonConvert.SerializeObject(new EvoucherData
            {
                ChannelId = -1, CreatedAt = DateTimeOffset.UtcNow.AddMinutes(-minutesAgo), UnitPrice = 1.50m, UserCardId = card.cardId, UserId = card.userId, TicketsRemaining = 10
            });

        /// <summary>Creates the view model on the main thread and pushes it as the app's navigation map does; waits for its page.</summary>
        private static T Open<T>(AppSession app, Func<T> create) where T : IViewModel
        {
            var viewModel = app.Phone.Main.Run(() =>
            {
                var created = create();
                Locator.Current.GetService<INavigationLocalConfiguration>().Push(created);
                return created;
            });
            Until(() => app.Phone.Main.Run(() => (app.Phone.VisiblePage as IViewFor)?.ViewModel) == (object)viewModel);
            return viewModel;
        }

        /// <summary>The view model of the page on screen, once it is a T's.</summary>
        private static T Shown<T>(AppSession app)
        {
            app.Phone.WaitFor($": {typeof(T).Name} ---");
            return app.Phone.Main.Run(() => (T)((IViewFor)app.Phone.VisiblePage).ViewModel);
        }

        /// <summary>Runs the command on the main thread, as its page's control does, and waits for its result.</summary>
        private static TResult Run<TResult>(AppSession app, ReactiveCommand<Unit, TResult> command)
        {
            var done = new TaskCompletionSource<TResult>();
            app.Phone.Main.Run(() => command.Execute().Subscribe(r => done.TrySetResult(r), e => done.TrySetException(e)));
            Assert.True(done.Task.Wait(15000), "the command did not finish");
            return done.Task.Result;
        }

        /// <summary>A tap on the command's button once the app has settled: nothing happens while the command cannot execute.</summary>
        private static void Press(AppSession app, ReactiveCommand<Unit, Unit> command)
        {
            app.Phone.Show(100);
            app.Phone.Main.Run(() => { Observable.Return(Unit.Default).InvokeCommand(command); });
            app.Phone.Show(100);
        }

        private static void Until(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 15000));

        private double Balance(int cardId) => _server.Store.Seed.cards.Single(c => c.cardId == cardId).amount;

        [Fact]
        public void AnEvoucherIsBoughtWithAnEvoucherCardOnTheCardPaymentPage()
        {
            var user = _server.NewUser();
            var app = CallerApp(user);
            var hub = Open(app, () => new EvoucherPurchaseAndReedemViewModel());
            Run(app, hub.Load);
            Run(app, hub.Purchase);
            var purchase = Shown<EvoucherPurchaseViewModel>(app);
            Run(app, purchase.Load);
            Assert.Equal(new[] { "BUS 10 TRIPS £15.00", "COFFEE 5 CUPS £10.00" }, purchase.Evouchers.Select(e => e.Description + " " + e.Price));

            // The voucher is ordered and paid for by the user read from the server when the cache has lost it.
            app.Phone.Main.Run(() => Locator.Current.GetService<ICacheService>().Delete(Evvoto.Mobile.Core.CacheKeys.UserKey(user.userId)));
            app.Phone.Main.Run(() => purchase.Selected = purchase.Evouchers[0]);
            var summary = Shown<EvoucherSummaryViewModel>(app);
            Run(app, summary.Load);
            Until(() => !string.IsNullOrEmpty(summary.OrderNumber));
            var voucher = _server.Store.Seed.evouchers.Single(v => v.userId == user.userId);
            Assert.Equal((voucher.transactionRef, "PENDING", "£15.00", null), (summary.OrderNumber, voucher.statusTypeName, summary.Price, summary.DefaultCardType));

            // The e-voucher card is registered with the e-voucher merchant and kept on the phone.
            Run(app, summary.ChangeCard);
            var cards = Shown<UserPaymentsEvoucherViewModel>(app);
            Run(app, cards.AddCard);
            app.Phone.WaitFor("Register a card");
            app.Standin("judo/approveNext");
            app.Phone.Tap("Pay");
            Shown<UserPaymentsEvoucherViewModel>(app);
            Run(app, cards.Load);
            Until(() => cards.Cards.Count == 1);
            Assert.Equal("3436", cards.Cards[0].LastDigits);
            app.Phone.Back();
            Shown<EvoucherSummaryViewModel>(app);
            Run(app, summary.LoadPayment);
            Until(() => summary.DefaultCardType == "Visa");

            Run(app, summary.Pay);
            var page = app.Phone.WaitFor("Card payment");
            Assert.Contains("Amount: £15.00", page);
            Assert.Contains("Card: Visa ending 3436", page);
            app.Standin("judo/approveNext");
            app.Phone.Tap("Pay");
            Shown<EvoucherSummaryViewModel>(app);
            Run(app, summary.Confirm);

            var paid = Shown<EvoucherOrderPaidViewModel>(app);
            Run(app, paid.Load);
            Assert.Equal("£15.00", paid.Amount);
            var card = _server.Store.Seed.cards.Single(c => c.cardId == voucher.cardId);
            Assert.Equal(("PAID", 15.0, 31), (voucher.statusTypeName, card.amount, card.cardTypeId));
        }

        [Fact]
        public void TheBuyersTicketShowsItsQrCodeAndTheTripsList()
        {
            var user = _server.NewUser();
            var app = CallerApp(user);
            var card = PaidVoucher(user);
            var hub = Open(app, () => new EvoucherPurchaseAndReedemViewModel());
            Run(app, hub.Load);
            Run(app, hub.MyTickets);
            var tickets = Shown<EvoucherMyTicketsViewModel>(app);
            var updated = tickets.Update.FirstAsync().ToTask();
            Run(app, tickets.Load);
            Assert.True(updated.Wait(15000));
            Until(() => tickets.Tickets.Count == 1);
            Assert.Equal("10", tickets.Tickets[0].Remaining);

            app.Phone.Main.Run(() => tickets.Selected = tickets.Tickets[0]);
            var qr = Shown<EvoucherQrCodeViewModel>(app);
            Run(app, qr.Load);
            var code = JsonConvert.DeserializeObject<EvoucherData>(qr.Code);
            Assert.Equal((card.cardId, user.userId, 10, 1.50m), (code.UserCardId, code.UserId, code.TicketsRemaining, code.UnitPrice));
            Run(app, qr.Close);
            Shown<EvoucherMyTicketsViewModel>(app);
            app.Phone.Back();

            Shown<EvoucherPurchaseAndReedemViewModel>(app);
            Run(app, hub.Trips);
            var trips = Shown<EvoucherMyTripsViewModel>(app);
            Run(app, trips.ReLoad);
            Until(() => trips.Trips.Count == 1);
            var voucher = _server.Store.Seed.evouchers.Single(v => v.cardId == card.cardId);
            Assert.Equal((voucher.transactionRef, "£15.00", "Bus 10 trips"), (trips.Trips[0].Order, trips.Trips[0].Amount, trips.Trips[0].Description));
        }

        /// <summary>Staff read the code printed on (or e-mailed with) a voucher; its ticket is taken off the card.</summary>
        [Fact]
        public void StaffScanAVouchersCodeAndItsTicketIsTakenOffTheCard()
        {
            var card = PaidVoucher(_server.NewUser());
            var app = CallerApp(_server.NewUser());
            var permissions = Open(app, () => new EvoucherPermissionsViewModel());
            Run(app, permissions.Load);
            var load = Shown<EvoucherEmailInitialLoadViewModel>(app);
            Run(app, load.Load);
            var admin = Shown<EvoucherAdminViewModel>(app);

            app.Phone.Main.Run(() => admin.Data = card.data);
            var result = Shown<EvoucherAdminScanResultViewModel>(app);
            Run(app, result.Load);
            Until(() => result.ValidationResultText == "Validated");
            Assert.Equal(15.0, Balance(card.cardId));
            app.Phone.Back();
            Shown<EvoucherAdminViewModel>(app);
            Run(app, admin.Update);
            Assert.Equal((13.5, 0), (Balance(card.cardId), admin.PendingNumber));

            // The options fetch the vouchers again for the next scans.
            Run(app, admin.Options);
            Run(app, Shown<EvoucherAdminOptionsViewModel>(app).LoadTickets);
            Shown<EvoucherEmailInitialLoadViewModel>(app);
        }

        [Fact]
        public void AnExpiredQrCodeAndAnotherScanOfTheCardWithinTwoMinutesAreRefused()
        {
            var card = PaidVoucher(_server.NewUser());
            var app = CallerApp(_server.NewUser());
            var intermediate = Open(app, () => new EvoucherIntermediateLoadViewModel());
            Run(app, intermediate.Load);
            var admin = Shown<EvoucherAdminViewModel>(app);
            string Scan(string code)
            {
                app.Phone.Main.Run(() => admin.Data = code);
                var result = Shown<EvoucherAdminScanResultViewModel>(app);
                Run(app, result.Load);
                Until(() => result.ValidationResultText != null && result.ValidationResultText != "Scanning...");
                app.Phone.Back();
                Shown<EvoucherAdminViewModel>(app);
                return result.ValidationResultText;
            }

            Assert.Equal("User needs to refresh the code!", Scan(QrCode(card, 6)));
            Assert.Equal("Validated", Scan(QrCode(card, 0)));
            Assert.Equal("Code has been successfully scanned already", Scan(QrCode(card, 0)));
            Run(app, admin.Update);
            Assert.Equal(13.5, Balance(card.cardId));
        }

        [Fact]
        public void TheCardIsToppedUpWithAnAmountPaidOnTheCardPaymentPage()
        {
            var user = _server.NewUser();
            _server.SavedCard(user, "4444");
            var app = CallerApp(user);
            Until(() => _server.Store.Seed.cards.Any(c => c.userId == user.userId));
            var loyaltyCard = _server.Store.Seed.cards.Single(c => c.userId == user.userId);
            var topUp = Open(app, () => new LoyaltyUserTopUpViewModel());
            Run(app, topUp.Load);
            Until(() => topUp.UserCreditCard == "Visa - **** 4444");
            Press(app, topUp.Add);
            Press(app, topUp.Add);
            Press(app, topUp.TopUp);

            var page = app.Phone.WaitFor("Amount: £10.00");
            Assert.Contains("Card: Visa ending 4444", page);
            app.Standin("judo/approveNext");
            app.Phone.Tap("Pay");
            Shown<LoyaltyUserTopUpViewModel>(app);
            Assert.True(Run(app, topUp.CheckPending));
            app.Phone.WaitFor("Your top-up of £10 was successful.");
            app.Phone.Tap("OK");
            Until(() => topUp.Amount == 0);
            Assert.Equal(10.0, Balance(loyaltyCard.cardId));

            Run(app, topUp.Finish);
            app.Phone.WaitFor("--- TabLoyalty");
        }

        [Fact]
        public void ATopUpTheCardServiceDeclinesAddsNothingToTheCard()
        {
            var user = _server.NewUser();
            _server.SavedCard(user, "4444");
            var app = CallerApp(user);
            Until(() => _server.Store.Seed.cards.Any(c => c.userId == user.userId));
            var loyaltyCard = _server.Store.Seed.cards.Single(c => c.userId == user.userId);
            var topUp = Open(app, () => new LoyaltyUserTabTopUpViewModel());
            Run(app, topUp.GetDefaultCard);
            Until(() => topUp.UserCreditCard == "Visa - **** 4444");
            Press(app, topUp.Add);
            Press(app, topUp.TopUp);

            app.Phone.WaitFor("Amount: £5.00");
            app.Phone.Tap("Pay");
            app.Phone.WaitFor("The card was declined");
            app.Phone.Tap("OK");
            Shown<LoyaltyUserTabTopUpViewModel>(app);
            Assert.False(Run(app, topUp.CheckPending));
            Assert.Equal(0.0, Balance(loyaltyCard.cardId));
        }

        [Fact]
        public void TheTopUpAmountStaysWithinTheConfiguredLimits()
        {
            var user = _server.NewUser();
            _server.SavedCard(user, "4444");
            var app = CallerApp(user);
            var topUp = Open(app, () => new LoyaltyUserTopUpViewModel());
            Run(app, topUp.Load);
            Until(() => !string.IsNullOrEmpty(topUp.UserCreditCard));

            // The minimum (0) is nothing to pay, and there is no going below it.
            Press(app, topUp.TopUp);
            Press(app, topUp.Remove);
            Assert.Equal(0, topUp.Amount);
            for (var i = 0; i < 12; i++)
            {
                Press(app, topUp.Add);
            }
            Assert.Equal((50, false), (topUp.Amount, topUp.CanAdd));
            Assert.Contains(": LoyaltyUserTopUpViewModel ---", app.Phone.Show());
        }

        /// <summary>
        /// The card payment SDK's own pages, at the card payment service's gateway: a card registered and saved, then a
        /// top-up paid with it, declined first, and added to the loyalty card.
        /// </summary>
        [Fact]
        public void TheNativeCardPagesRegisterACardThenPayATopUpWithIt()
        {
            var user = _server.NewUser();
            var app = CallerApp(user);
            var addCard = JudoHelper.Get().Result;
            Locator.CurrentMutable.Register(() => new AddCard(addCard), typeof(IViewFor<AddCardViewModel>));
            Open(app, () => new AddCardViewModel());
            app.Phone.Type("Card number", "4444 3333 2222 1111");
            app.Standin("judo/approveNext");
            app.Phone.Tap("REGISTER");
            app.Phone.WaitFor("=== [Home]");
            Assert.Equal(("1111", "Visa", true), _server.Store.Seed.userCards.Where(c => c.userId == user.userId).Select(c => (c.lastDigits, c.cardType, c.isDefault)).Single());

            // The caller's top-up screen opens the SDK's top-up page for the amount chosen there.
            var loyaltyCard = _server.Store.Seed.cards.Single(c => c.userId == user.userId);
            var amounts = Open(app, () => new LoyaltyUserTopUpViewModel());
            Run(app, amounts.Load);
            Until(() => amounts.UserCreditCard == "Visa - **** 1111");
            Press(app, amounts.Add);
            Press(app, amounts.Add);
            var (topUp, card) = (JudoHelper.GetForTopUp(amounts.Amount).Result, JudoHelper.Pay().Result);
            Locator.CurrentMutable.Register(() => new TopUp(topUp, card), typeof(IViewFor<TopUpViewModel>));
            Open(app, () => new TopUpViewModel());
            app.Phone.WaitFor("Pay 10.00 GBP with Visa ending 1111");
            app.Phone.Back();
            Shown<LoyaltyUserTopUpViewModel>(app);
            Open(app, () => new TopUpViewModel());
            app.Phone.WaitFor("Pay 10.00 GBP with Visa ending 1111");
            app.Phone.Tap("PAY");
            app.Phone.WaitFor("The card was declined");
            app.Phone.Tap("OK");
            app.Standin("judo/approveNext");
            app.Phone.Tap("PAY");
            Shown<LoyaltyUserTopUpViewModel>(app);
            Assert.True(Run(app, amounts.CheckPending));
            app.Phone.WaitFor("Your top-up of £10 was successful.");
            app.Phone.Tap("OK");
            Assert.Equal(10.0, Balance(loyaltyCard.cardId));
        }

        /// <summary>A caller app's configuration: the app's, with e-voucher cards saved on the backend.</summary>
        private class DirectEvoucherPaymentConfig : AppConfig, IAppConfig
        {
            public new bool EnableDirectPaymentForEvoucher => true;
        }

        [Fact]
        public void WithDirectPaymentAnEvoucherCardIsSavedOnTheBackend()
        {
            var user = _server.NewUser();
            var app = CallerApp(user, () => new DirectEvoucherPaymentConfig());
            var cards = Open(app, () => new UserPaymentsEvoucherViewModel());
            Run(app, cards.AddCard);
            app.Phone.WaitFor("Register a card");
            app.Standin("judo/approveNext");
            app.Phone.Tap("Pay");
            Shown<UserPaymentsEvoucherViewModel>(app);
            Until(() => _server.Store.Seed.userCards.Any(c => c.userId == user.userId));
            Assert.Equal(("3436", true), _server.Store.Seed.userCards.Where(c => c.userId == user.userId).Select(c => (c.lastDigits, c.isDefault)).Single());
        }
    }
}
