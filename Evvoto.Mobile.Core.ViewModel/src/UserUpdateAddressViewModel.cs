/*
 * Edits one existing address in place. The constructor takes the address waiting in the address
 * service and builds one entry view model per field from its values. It then wires each entry so
 * that typing writes straight back into that same ApiUserAddress object. The update command is
 * enabled only while the validation feature accepts the required fields. Running the command sends
 * the edited object to the service, moves to the address screen and then drops this screen and the
 * address list from the navigation stack.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System.Threading.Tasks;
using DynamicData.Binding;
using I18NPortable;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserUpdateAddressViewModel : BaseUserViewModel
    {
        readonly IUserAddressService _userAddressService;
        readonly IFeatureUserValidateAddress _userValidateAddress;
        /// <summary>
        /// This is the one object that Setup reads, that the Subscriptions handlers change field by
        /// field, and that UpdateAddressExecute sends, so no separate copy is built at save time.
        /// </summary>
        ApiUserAddress _address;

        [Reactive] public EntryUnderlinedViewModel Name { get; set; }

        [Reactive] public EntryUnderlinedViewModel AddressLine1 { get; set; }

        [Reactive] public EntryUnderlinedViewModel AddressLine2 { get; set; }

        [Reactive] public EntryUnderlinedViewModel City { get; set; }

        [Reactive] public EntryUnderlinedViewModel Postcode { get; set; }

        [Reactive] public EntryUnderlinedViewModel Country { get; set; }

        [Reactive] public EntryUnderlinedViewModel LandPhone { get; set; }

        [Reactive] public EntryUnderlinedViewModel MobilePhone { get; set; }

        [Reactive] public EntryUnderlinedViewModel Notes { get; set; }

        [Reactive] public Boolean IsDefault { get; set; }

        public ReactiveCommand<Unit, Unit> UpdateAddress { get; }

        public UserUpdateAddressViewModel(IUserAddressService userAddressService = null, IFeatureUserValidateAddress userValidateAddress = null)
        {
            _userAddressService = userAddressService ?? Locator.Current.GetService<IUserAddressService>();
            _userValidateAddress = userValidateAddress ?? Locator.Current.GetService<IFeatureUserValidateAddress>();

            // Reading the slot and then clearing it consumes the address once, so a later instance
            // sees nothing unless the slot is set again; the slot must hold an address before
            // construction because Setup reads its fields directly.
            _address = _userAddressService.AddressToUpdate;
            _userAddressService.AddressToUpdate = null;

            // Setup must run before Subscriptions and before the WhenAny below, because both
            // dereference the entry properties that Setup creates and would hit null entries
            // otherwise.
            Setup();

            Subscriptions();

            // The selectors watch the nested Text of each entry, so typing in any of these six
            // fields re-runs validation; AddressLine2, LandPhone and Notes are not checked.
            // WhenAny emits current values on subscription, so a loaded address that is already
            // valid starts with the command enabled.
            var canExecute = this.WhenAny(x => x.Name.Text,
                                          x => x.AddressLine1.Text,
                                          x => x.City.Text,
                                          x => x.Country.Text,
                                          x => x.Postcode.Text,
                                          x => x.MobilePhone.Text,
                                          (name, addressLine1, city, country, postcode, mobilePhone) =>
                                          {
                                              // The arguments are reordered here: Execute receives
                                              // postcode before country, whereas the selectors
                                              // list country before postcode.
                                              return _userValidateAddress.Execute(name.Value, addressLine1.Value, city.Value, postcode.Value, country.Value, mobilePhone.Value);
                                          });

            // ReactiveCommand also reports itself as unable to execute while a run is in progress,
            // so a second tap cannot start an overlapping update.
            UpdateAddress = ReactiveCommand.CreateFromTask(UpdateAddressExecute, canExecute: canExecute);

            this.CommandExceptionHandler(UpdateAddress);
        }

        /// <summary>
        /// WhenAnyPropertyChanged fires on a change to any property of an entry, not just Text;
        /// each handler copies the entry's current Text, so a Title change simply rewrites the same
        /// value.
        /// </summary>
        void Subscriptions()
        {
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

        /// <summary>
        /// Titles and placeholders come from the Strings lookup. Null address fields become empty
        /// entries, except name, which is copied as it is and so may leave Name.Text null.
        /// </summary>
        void Setup()
        {
            Name = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.NameTitle"],
                Placeholder = Strings["Address.NamePlaceholder"],
                Text = _address.name
            };
            AddressLine1 = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.AddressLine1Title"],
                Placeholder = Strings["Address.AddressLine1Placeholder"],
                Text = _address.addressLine1 ?? String.Empty
            };
            AddressLine2 = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.AddressLine2Title"],
                Placeholder = Strings["Address.AddressLine2Placeholder"],
                Text = _address.addressLine2 ?? string.Empty
            };
            City = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.CityTitle"],
                Placeholder = Strings["Address.CityPlaceholder"],
                Text = _address.city ?? string.Empty
            };
            // Postcode is the only entry given Instructions, built by Translate from its key with
            // the arguments 7 and 10.
            Postcode = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.PostcodeTitle"],
                Placeholder = Strings["Address.PostcodePlaceholder"],
                Instructions = "Address.PostcodeInstructions".Translate(7, 10),
                Text = _address.postcode ?? string.Empty
            };
            Country = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.CountryTitle"],
                Placeholder = Strings["Address.CountryPlaceholder"],
                Text = _address.country ?? string.Empty
            };
            MobilePhone = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.MobilePhoneTitle"],
                Placeholder = Strings["Address.MobilePhonePlaceholder"],
                Text = _address.mobilePhone ?? string.Empty
            };
            LandPhone = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.LandPhoneTitle"],
                Placeholder = Strings["Address.LandPhonePlaceholder"],
                Text = _address.landPhone ?? string.Empty
            };
            Notes = new EntryUnderlinedViewModel
            {
                Title = Strings["Address.NotesTitle"],
                Placeholder = Strings["Address.NotesPlaceholder"],
                Text = _address.notes ?? string.Empty
            };
        }

        /// <summary>
        /// Each step is awaited in order, so if UpdateAddress throws, no navigation or stack
        /// removal happens and the edit screen stays open. The two stack removals run only after
        /// the navigation has completed.
        /// </summary>
        async Task UpdateAddressExecute()
        {
            await _userAddressService.UpdateAddress(_address.addressId, _address);

            await Navigator.FromUserDetailsToChangeAddress();

            Navigator.RemoveFromStack<UserUpdateAddressViewModel>();

            Navigator.RemoveFromStack<UserAddressesViewModel>();
        }
    }
}
