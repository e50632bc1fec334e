using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Input;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.ViewModel;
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

        private static UserAddressesViewModel LoadedAddresses(Phone phone, UserAddressesViewModel left, int count)
        {
            var list = Caller.Shown(phone, left);
            Caller.Run(phone, list.Load);
            Caller.Until(() => phone.Main.Run(() => list.AddressData.Count == count && !list.LoadingAddresses), $"{count} addresses");
            return list;
        }

        private Phone OpenAddresses(string email)
        {
            var phone = new AppSession(_server).LogIn(email, Password).Phone;
            CallerPage<UserAddressesViewModel>.Register(phone);
            CallerPage<UserAddAddressViewModel>.Register(phone);
            CallerPage<UserUpdateAddressViewModel>.Register(phone);
            phone.Tap("UserTap");
            phone.WaitFor("My account");
            Caller.Run(phone, Caller.Shown<UserOptionsViewModel>(phone).Address);
            return phone;
        }

        [Fact]
        public void AnAddressIsSavedOnceCompleteAndThenChanged()
        {
            var email = _server.NewUser(password: Password).email;
            var phone = OpenAddresses(email);
            var empty = LoadedAddresses(phone, null, 0);

            Caller.Run(phone, empty.AddAddress);
            var form = Caller.Shown<UserAddAddressViewModel>(phone);
            var canSave = phone.Main.Run(() =>
            {
                form.Name.Text = "Home";
                form.AddressLine1.Text = "1 High Street";
                form.City.Text = "Leeds";
                form.Country.Text = "UK";
                form.MobilePhone.Text = "07700900003";
                form.Postcode.Text = "LS1 4A";
                var shortPostcode = ((ICommand)form.AddAddress).CanExecute(null);
                form.Postcode.Text = "M1 1AE";
                var shortestPostcode = ((ICommand)form.AddAddress).CanExecute(null);
                form.Postcode.Text = "LS1 4AP";
                return (shortPostcode, shortestPostcode, ((ICommand)form.AddAddress).CanExecute(null));
            });
            Assert.Equal((false, true, true), canSave);
            Caller.Run(phone, form.AddAddress);

            var list = LoadedAddresses(phone, empty, 1);
            var saved = _server.Store.Seed.addresses.Single(a => a.userId == _server.Store.FindUser(email).userId);
            Assert.True(saved.isDefault);
            Assert.Equal("LS1 4AP", saved.postcode);
            Caller.Run(phone, list.Update, phone.Main.Run(() => list.AddressData[0]));
            var change = Caller.Shown<UserUpdateAddressViewModel>(phone);
            Assert.Equal("Leeds", phone.Main.Run(() => change.City.Text));
            phone.Main.Run(() => change.City.Text = "York");
            Caller.Run(phone, change.UpdateAddress);

            var changed = LoadedAddresses(phone, list, 1);
            Assert.Equal("York", phone.Main.Run(() => changed.AddressData[0].City));
            Assert.Equal("York", saved.city);
        }

        [Fact]
        public void AnotherAddressBecomesTheDefaultAndADeletedOneLeaves()
        {
            var email = _server.NewUser(password: Password).email;
            var api = _server.Client();
            api.GetToken(email, Password, CancellationToken.None).Wait();
            api.AddUserAddress(new[] { "Home", "Work" }.Select(name => new PostAddUserAddress
            {
                name = name, addressLine1 = "2 Mill Lane", city = "York", postcode = "YO1 7HH", country = "UK", mobilePhone = "07700900004"
            }).ToList(), CancellationToken.None).Wait();
            var phone = OpenAddresses(email);
            var list = LoadedAddresses(phone, null, 2);

            Caller.Run(phone, list.SetDefault, phone.Main.Run(() => list.AddressData.Single(a => a.Name == "Work")));
            phone.WaitFor("Do you want to set this address as your default address?");
            phone.Tap("Yes");
            var afterDefault = LoadedAddresses(phone, list, 2);
            Assert.Equal("Work", phone.Main.Run(() => afterDefault.AddressData.Single(a => a.IsDefault).Name));

            Caller.Run(phone, afterDefault.Delete, phone.Main.Run(() => afterDefault.AddressData.Single(a => a.Name == "Home")));
            phone.WaitFor("Do you want to delete this address from your account?");
            phone.Tap("Yes");
            var afterDelete = LoadedAddresses(phone, afterDefault, 1);
            Assert.Equal("Work", phone.Main.Run(() => afterDelete.AddressData[0].Name));
        }

        [Fact]
        public void TheLocationAndSiteSelectorKeepsTheSiteChosenOfTheLocationChosen()
        {
            var phone = new AppSession(_server).LogIn(_server.NewUser(password: Password).email, Password).Phone;
            CallerPage<LocationAndSiteSelectorViewModel>.Register(phone);
            Caller.Push<LocationAndSiteSelectorViewModel>(phone, modal: true);
            var selector = Caller.Shown<LocationAndSiteSelectorViewModel>(phone);
            Caller.Run(phone, selector.LoadLocations);
            Caller.Until(() => phone.Main.Run(() => selector.Locations.Count) == 2, "the locations");
            var cityCentre = phone.Main.Run(() => selector.Locations.Single(l => l.shortDescription == "City Centre"));

            void ChooseCityCentre()
            {
                Caller.Run(phone, selector.SelectLocation, cityCentre);
                Caller.Until(() => phone.Main.Run(() => selector.Sites.Select(s => s.description).SingleOrDefault()) == "City Kitchen", "its site");
            }

            // Back from the site step goes back to the location step.
            ChooseCityCentre();
            Caller.Run(phone, selector.Back);
            Assert.Equal(SelectionStatus.SelectingLocation, phone.Main.Run(() => selector.Status));
            Caller.Until(() => phone.Main.Run(() => selector.Sites.Count) == 0, "no sites");
            ChooseCityCentre();
            Caller.Run(phone, selector.SelectSite, phone.Main.Run(() => selector.Sites.Single()));

            phone.WaitFor("--- TabLoyalty");
            phone.WaitFor("City Centre");
            var user = phone.Main.Run(() => Locator.Current.GetService<IUserService>());
            Assert.Equal((2, 3), (user.LocationId, user.SiteId));
        }

        /// <summary>A caller app's configuration: the app's, with the force update on.</summary>
        private class ForceUpdateConfig : AppConfig, IAppConfig
        {
            public new bool EnableForceUpdate => true;
        }

        [Fact]
        public void AnOlderBuildThanTheBackendRequiresStartsAtTheForceUpdate()
        {
            var build = int.Parse(Xamarin.Essentials.VersionTracking.CurrentBuild);
            _server.Store.Seed.requiredAppVersion = (build + 1).ToString();
            try
            {
                var phone = new AppSession(_server, b =>
                {
                    b.Configuration(() => new ForceUpdateConfig());
                    Locator.CurrentMutable.Register(() => new CallerPage<StartForceUpdateViewModel>(), typeof(IViewFor<StartForceUpdateViewModel>));
                }).Phone;

                var update = Caller.Shown<StartForceUpdateViewModel>(phone);
                Assert.Equal("Update now", update.UpdateButtonText);
                Caller.Run(phone, update.UpdateNavigation);
                Caller.Until(() => Xamarin.Essentials.Launcher.LastOpened?.ToString() == "https://play.google.com/store/apps", "the store");
                _server.Store.Seed.requiredAppVersion = build.ToString();
                Assert.False(phone.Main.Run(() => Locator.Current.GetService<IUpdateService>().ForcedUpdateRequired()).Result);
            }
            finally
            {
                _server.Store.Seed.requiredAppVersion = "0";
            }
        }
    }
}
