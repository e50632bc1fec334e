/*
 * Collects a new user address through nine text entries, copies each entry's text into one
 * ApiUserAddress as it changes, and sends that object to the address service. The constructor must
 * build the entries before it wires subscriptions and validation, because both read them. The add
 * command is enabled only while the validation feature accepts the six watched fields. After a
 * successful save it navigates and removes this screen and the address list from the navigation
 * stack.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using DynamicData.Binding;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserAddAddressViewModel : BaseUserViewModel
    {
        [Reactive] public EntryUnderlinedViewModel Name { get; set; }
        [Reactive] public EntryUnderlinedViewModel AddressLine1 { get; set; }
        [Reactive] public EntryUnderlinedViewModel AddressLine2 { get; set; }
        [Reactive] public EntryUnderlinedViewModel City { get; set; }
        [Reactive] public EntryUnderlinedViewModel Postcode { get; set; }
        [Reactive] public EntryUnderlinedViewModel Country { get; set; }
        [Reactive] public EntryUnderlinedViewModel LandPhone { get; set; }
        [Reactive] public EntryUnderlinedViewModel MobilePhone { get; set; }
        [Reactive] public EntryUnderlinedViewModel Notes { get; set; }
        [Reactive] public bool IsDefault { get; set; }

        private readonly IUserAddressService _userAddressService;
        private readonly IFeatureUserValidateAddress _userValidateAddress;
        /// <summary>
        /// Filled in by Subscriptions and sent as is, so AddressLine2, LandPhone and Notes reach
        /// the service even though validation never looks at them.
        /// </summary>
        private ApiUserAddress _address;

        public ReactiveCommand<Unit, Unit> AddAddress { get; }

        public UserAddAddressViewModel(IUserAddressService userAddressService = null, IFeatureUserValidateAddress userValidateAddress = null)
            : base(null, null)
        {
            // A passed-in service is used first; Splat's locator is the fallback, so tests can
            // pass in fakes.
            _userAddressService = userAddressService ?? Locator.Current.GetService<IUserAddressService>();
            _userValidateAddress = userValidateAddress ?? Locator.Current.GetService<IFeatureUserValidateAddress>();
            _address = new ApiUserAddress();

            // Subscriptions calls WhenAnyPropertyChanged on each entry, so Setup must create the
            // entries first.
            Setup();
            Subscriptions();

            // Runs validation again whenever any of the six watched texts changes. Postcode is
            // passed to Execute before country, although the selectors list country first.
            var validationSubscription = this.WhenAny(
                x => x.Name.Text,
                x => x.AddressLine1.Text,
                x => x.City.Text,
                x => x.Country.Text,
                x => x.Postcode.Text,
                x => x.MobilePhone.Text, 
                (name, addressLine1, city, country, postcode, mobilePhone) => _userValidateAddress.Execute(name.Value, addressLine1.Value, city.Value, postcode.Value, country.Value, mobilePhone.Value)
            );

            // The validation stream acts as the command's can-execute signal, so the command stays
            // disabled until Execute returns true.
            AddAddress = ReactiveCommand.CreateFromTask(AddAddressExecute, validationSubscription);

            this.CommandExceptionHandler(AddAddress);
        }

        private void Subscriptions()
        {
            // WhenAnyPropertyChanged emits the entry after any of its properties changes, not only
            // Text, and each time the field is overwritten with the current text. These
            // subscriptions are never disposed.
            Name.WhenAnyPropertyChanged()
                .Do(x => _address.name = x.Text)
                .Subscribe();

            AddressLine1.WhenAnyPropertyChanged()
                .Do(x => _address.addressLine1 = x.Text)
                .Subscribe();

            AddressLine2.WhenAnyPropertyChanged()
                .Do(x => _address.addressLine2 = x.Text)
                .Subscribe();

            City.WhenAnyPropertyChanged()
                .Do(x => _address.city = x.Text)
                .Subscribe();

            Postcode.WhenAnyPropertyChanged()
                .Do(x => _address.postcode = x.Text)
                .Subscribe();

            Country.WhenAnyPropertyChanged()
                .Do(x => _address.country = x.Text)
                .Subscribe();

            LandPhone.WhenAnyPropertyChanged()
                .Do(x => _address.landPhone = x.Text)
                .Subscribe();

            MobilePhone.WhenAnyPropertyChanged()
                .Do(x => _address.mobilePhone = x.Text)
                .Subscribe();

            Notes.WhenAnyPropertyChanged()
                .Do(x => _address.notes = x.Text)
                .Subscribe();
        }

        private void Setup()
        {
            Name = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.NameTitle"],
            };
            AddressLine1 = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.AddressLine1Title"],
            };
            AddressLine2 = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.AddressLine2Title"],
            };
            City = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.CityTitle"],
            };
            // Only the postcode entry has instructions. The translated string is formatted with
            // the arguments 7 and 10.
            Postcode = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.PostcodeTitle"],
                Instructions = "Address.PostcodeInstructions".Translate(7, 10)
            };
            Country = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.CountryTitle"],
            };
            MobilePhone = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.MobilePhoneTitle"],
            };
            LandPhone = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.LandPhoneTitle"],
            };
            Notes = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.NotesTitle"],
            };
        }

        /// <summary>
        /// Navigation runs only if the save completes without throwing. Otherwise the exception
        /// goes to the command's handler and the user stays on this screen.
        /// </summary>
        private async Task AddAddressExecute()
        {
            await _userAddressService.AddAddress(_address);

            await Navigator.FromUserDetailsToChangeAddress();
            // Removing this page and the address list means going back does not return to either
            // of them.
            Navigator.RemoveFromStack<UserAddAddressViewModel>();
            Navigator.RemoveFromStack<UserAddressesViewModel>();
        }
    }
}
