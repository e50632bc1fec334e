/*
 * Updates an existing address on the server from an ApiUserAddress, then deletes the current
 * user's cached address list. The data travels in the same request type used for adding addresses,
 * with the address id passed as a separate argument.
 */
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Splat;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.Features.User
{
    public class FeatureUserUpdateAddress : CancellableFeature, IFeatureUserUpdateAddress
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureUserUpdateAddress(
            IChupacabraService chupacabraService = null,
            ICacheService cacheService = null,
            IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }
        
        public async Task Execute(int addressId, ApiUserAddress address)
        {
            // A null address throws on the first property read. Only addressLine2, landPhone and
            // notes are turned from null into empty strings, and every other field is copied as
            // is. For example, notes null is sent as "", while a null mobilePhone or city is sent
            // as null.
            PostAddUserAddress postUserAddress = new PostAddUserAddress
            {
                isDefault = address.isDefault,
                name = address.name,
                addressLine1 = address.addressLine1,
                addressLine2 = address.addressLine2 ?? string.Empty,
                city = address.city,
                postcode = address.postcode,
                country = address.country,
                landPhone = address.landPhone ?? string.Empty,
                mobilePhone = address.mobilePhone,
                notes = address.notes ?? string.Empty
            };

            await _chupacabraService.UpdateUserAddress(postUserAddress, addressId, CancellationToken.Token);
            // Runs only after the update succeeds; if the update throws, the cache entry stays in
            // place.
            _cacheService.Delete(CacheKeys.Addresses(_userService.UserId));
        }
    }
}
