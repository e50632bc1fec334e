using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Input;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using Splat;
using StandInDevice;
using Xunit;

namespace RENBEMEX.Tests
{
    /// <summary>
    /// The library's jobs that RENBEMEX shows no screen for, run in the running app as a caller app runs them:
    /// its view models are pushed the way the app's navigation pushes them, onto plain pages of the library.
    /// </summary>
    [Collection("app")]
    public class LibraryJobTests
    {
        private const string Password = "Secret123";
        private readonly ServerFixture _server;

        public LibraryJobTests(ServerFixture server) => _server = server;

        private static void HasPage<TViewModel>(Phone phone) where TViewModel : BaseViewModel
            => phone.Main.Run(() => Locator.CurrentMutable.Register(() => new CallerPage<TViewModel>(), typeof(IViewFor<TViewModel>)));

        private string NewUser()
        {
            var email = $"lib-{Guid.NewGuid():N}@renbemex.example";
            new ChupacabraService().Init(_server.Connection, "18", "2", _server.Url).Register(new RegisterUserRequest
            {
                login = email, email = email, password = Password, firstName = "Lib", lastName = "Ray", agreedTerms = true
            }, CancellationToken.None).Wait();
            return email;
        }

        /// <summary>The view model of the page on top, once it is one of that type and not the one left.</summary>
        private static T Shown<T>(Phone phone, T left = null) where T : class
        {
            T shown = null;
            Until(() => (shown = phone.Main.Run(() => phone.VisiblePage.BindingContext) as T) != null && shown != left, typeof(T).Name);
            return shown;
        }

        private static void Until(Func<bool> done, string what)
        {
            var deadline = DateTime.UtcNow.AddSeconds(15);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < deadline, what + " did not come");
                Thread.Sleep(50);
            }
        }

        /// <summary>Runs a command on the main thread, as a tap on its button does; returns at once.</summary>
        private static void Run<TIn, TOut>(Phone phone, ReactiveCommand<TIn, TOut> command, TIn input = default)
            => phone.Main.Run(() => command.Execute(input).Subscribe(_ => { }, _ => { }));

        private static UserAddressesViewModel LoadedAddresses(Phone phone, UserAddressesViewModel left, int count)
        {
            var list = Shown(phone, left);
            Run(phone, list.Load);
            Until(() => phone.Main.Run(() => list.AddressData.Count == count && !list.LoadingAddresses), $"{count} addresses");
            return list;
        }

        private Phone OpenAddresses(string email)
        {
            var phone = new AppSession(_server).LogIn(email, Password).Phone;
            HasPage<UserAddressesViewModel>(phone);
            HasPage<UserAddAddressViewModel>(phone);
            HasPage<UserUpdateAddressViewModel>(phone);
            phone.Tap("UserTap");
            phone.WaitFor("My account");
            Run(phone, Shown<UserOptionsViewModel>(phone).Address);
            return phone;
        }

        [Fact]
        public void AnAddressIsSavedOnceCompleteAndThenChanged()
        {
            var email = NewUser();
            var phone = OpenAddresses(email);
            var empty = LoadedAddresses(phone, null, 0);

            Run(phone, empty.AddAddress);
            var form = Shown<UserAddAddressViewModel>(phone);
            var canSave = phone.Main.Run(() =>
            {
                form.Name.Text = "Home";
                form.AddressLine1.Text = "1 High Street";
                form.City.Text = "Leeds";
                form.Country.Text = "UK";
                form.MobilePhone.Text = "07700900003";
                form.Postcode.Text = "LS1 4A";
                var shortPostcode = ((ICommand)form.AddAddress).CanExecute(null);
                form.Postcode.Text = "LS1 4AP";
                return (shortPostcode, ((ICommand)form.AddAddress).CanExecute(null));
            });
            Assert.Equal((false, true), canSave);
            Run(phone, form.AddAddress);

            var list = LoadedAddresses(phone, empty, 1);
            var saved = _server.Store.Seed.addresses.Single(a => a.userId == _server.Store.FindUser(email).userId);
            Assert.True(saved.isDefault);
            Assert.Equal("LS1 4AP", saved.postcode);
            Run(phone, list.Update, phone.Main.Run(() => list.AddressData[0]));
            var change = Shown<UserUpdateAddressViewModel>(phone);
            Assert.Equal("Leeds", phone.Main.Run(() => change.City.Text));
            phone.Main.Run(() => change.City.Text = "York");
            Run(phone, change.UpdateAddress);

            var changed = LoadedAddresses(phone, list, 1);
            Assert.Equal("York", phone.Main.Run(() => changed.AddressData[0].City));
            Assert.Equal("York", saved.city);
        }

        [Fact]
        public void AnotherAddressBecomesTheDefaultAndADeletedOneLeaves()
        {
            var email = NewUser();
            var api = new ChupacabraService().Init(_server.Connection, "18", "2", _server.Url);
            api.GetToken(email, Password, CancellationToken.None).Wait();
            api.AddUserAddress(new[] { "Home", "Work" }.Select(name => new PostAddUserAddress
            {
                name = name, addressLine1 = "2 Mill Lane", city = "York", postcode = "YO1 7HH", country = "UK", mobilePhone = "07700900004"
            }).ToList(), CancellationToken.None).Wait();
            var phone = OpenAddresses(email);
            var list = LoadedAddresses(phone, null, 2);

            Run(phone, list.SetDefault, phone.Main.Run(() => list.AddressData.Single(a => a.Name == "Work")));
            phone.WaitFor("Do you want to set this address as your default address?");
            phone.Tap("Yes");
            var afterDefault = LoadedAddresses(phone, list, 2);
            Assert.Equal("Work", phone.Main.Run(() => afterDefault.AddressData.Single(a => a.IsDefault).Name));

            Run(phone, afterDefault.Delete, phone.Main.Run(() => afterDefault.AddressData.Single(a => a.Name == "Home")));
            phone.WaitFor("Do you want to delete this address from your account?");
            phone.Tap("Yes");
            var afterDelete = LoadedAddresses(phone, afterDefault, 1);
            Assert.Equal("Work", phone.Main.Run(() => afterDelete.AddressData[0].Name));
        }

        [Fact]
        public void TheLocationAndSiteSelectorKeepsTheSiteChosenOfTheLocationChosen()
        {
            var phone = new AppSession(_server).LogIn(NewUser(), Password).Phone;
            HasPage<LocationAndSiteSelectorViewModel>(phone);
            phone.Main.Run(() => Locator.Current.GetService<INavigationLocalConfiguration>().Push<LocationAndSiteSelectorViewModel>());
            var selector = Shown<LocationAndSiteSelectorViewModel>(phone);
            Run(phone, selector.LoadLocations);
            Until(() => phone.Main.Run(() => selector.Locations.Count) == 2, "the locations");
            var cityCentre = phone.Main.Run(() => selector.Locations.Single(l => l.shortDescription == "City Centre"));

            void ChooseCityCentre()
            {
                Run(phone, selector.SelectLocation, cityCentre);
                Until(() => phone.Main.Run(() => selector.Sites.Select(s => s.description).SingleOrDefault()) == "City Kitchen", "its site");
            }

            // Back from the site step goes back to the location step.
            ChooseCityCentre();
            Run(phone, selector.Back);
            Assert.Equal(SelectionStatus.SelectingLocation, phone.Main.Run(() => selector.Status));
            Until(() => phone.Main.Run(() => selector.Sites.Count) == 0, "no sites");
            ChooseCityCentre();
            Run(phone, selector.SelectSite, phone.Main.Run(() => selector.Sites.Single()));

            phone.WaitFor("--- TabLoyalty");
            phone.WaitFor("City Centre");
            var user = phone.Main.Run(() => Locator.Current.GetService<IUserService>());
            Assert.Equal((2, 3), (user.LocationId, user.SiteId));
        }

        [Fact]
        public void AnOlderBuildThanTheBackendRequiresIsSentToTheStore()
        {
            var phone = new AppSession(_server).Phone;
            var build = int.Parse(Xamarin.Essentials.VersionTracking.CurrentBuild);
            bool Required(int version)
            {
                _server.Store.Seed.requiredAppVersion = version.ToString();
                return phone.Main.Run(() => Locator.Current.GetService<IUpdateService>().ForcedUpdateRequired()).Result;
            }

            try
            {
                Assert.Equal((false, true), (Required(build), Required(build + 1)));
            }
            finally
            {
                _server.Store.Seed.requiredAppVersion = "0";
            }

            var update = phone.Main.Run(() => new StartForceUpdateViewModel());
            Assert.Equal("Update now", update.UpdateButtonText);
            Run(phone, update.UpdateNavigation);
            Until(() => Xamarin.Essentials.Launcher.LastOpened?.ToString() == "https://play.google.com/store/apps", "the store");
        }
    }
}
