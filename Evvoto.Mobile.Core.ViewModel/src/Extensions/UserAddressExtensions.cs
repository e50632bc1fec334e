using System.Collections.Generic;
using System.Linq;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel.User;

namespace Evvoto.Mobile.Core.ViewModel.Extensions
{
    public static class UserAddressExtensions
    {
        public static ApiUserAddress ToApiModel(this UserAddressViewModel address)
        {
            return new ApiUserAddress
            {
                addressId = address.AddressId,
                name = address.Name,
                addressLine1 = address.AddressLine1,
                addressLine2 = address.AddressLine2,
                city = address.City,
                postcode = address.Postcode,
                country = address.Country,
                landPhone = address.LandPhone,
                mobilePhone = address.MobilePhone,
                notes = address.Notes,
                isDefault = address.IsDefault
            };
        }

        public static UserAddressViewModel ToViewModel(this ApiUserAddress address)
        {
            return new UserAddressViewModel
            {
                AddressId = address.addressId,
                Name = address.name,
                AddressLine1 = address.addressLine1,
                AddressLine2 = address.addressLine2,
                City = address.city,
                Postcode = address.postcode,
                Country = address.country,
                LandPhone = address.landPhone,
                MobilePhone = address.mobilePhone,
                Notes = address.notes,
                IsDefault = address.isDefault
            };
        }

        public static List<UserAddressViewModel> ToViewModelList(this IEnumerable<ApiUserAddress> addresses)
        {
            return addresses.Select(x => x.ToViewModel()).ToList();
        }
    }
}
