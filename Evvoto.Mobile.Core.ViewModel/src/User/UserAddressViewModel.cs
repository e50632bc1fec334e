/*
 * Holds one address as bindable properties: ReactiveUI.Fody weaves each [Reactive] auto-property
 * into a setter that raises property-change notifications through ReactiveObject, so any binding
 * or WhenAny observer sees every assignment, including AddressId and IsDefault.
 */
using System;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace Evvoto.Mobile.Core.ViewModel.User
{
    public class UserAddressViewModel : ReactiveObject
    {
        [Reactive] public String Name { get; set; }

        [Reactive] public Int32 AddressId { get; set; }

        [Reactive] public Boolean IsDefault { get; set; }

        [Reactive] public String AddressLine1 { get; set; }

        [Reactive] public String AddressLine2 { get; set; }

        [Reactive] public String City { get; set; }

        [Reactive] public String Postcode { get; set; }

        [Reactive] public String Country { get; set; }

        [Reactive] public String MobilePhone { get; set; }

        [Reactive] public String LandPhone { get; set; }

        [Reactive] public String Notes { get; set; }
    }
}
