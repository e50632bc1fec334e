/*
 * Adds an address for the current user: copies the ApiUserAddress into a one-element list of
 * PostAddUserAddress, sends it with AddUserAddress, then deletes the user's cached address list.
 * FeatureUserGetAddresses reads that same key, so it is left with no stale entry.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using Splat;
using CancellationTokenFeature = Evvoto.Mobile.Core.CancellationToken;

namespace Evvoto.Mobile.Core.Features.User
{
    public class FeatureUserAddAddress : CancellableFeature, IFeatureUserAddAddress
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;
        public FeatureUserAddAddress(
            IChupacabraService chupacabraService = null,
            ICacheService cacheService = null,
            IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task Execute( ApiUserAddress address)
        {
            // addressLine2, landPhone and notes become empty strings when null; the other fields
            // are copied as they are, null included.
            var request = new List<PostAddUserAddress> {
                new PostAddUserAddress
            {
                name = address.name,
                addressLine1 = address.addressLine1,
                addressLine2 = address.addressLine2 ?? string.Empty,
                city = address.city,
                postcode = address.postcode,
                country = address.country,
                landPhone = address.landPhone ?? string.Empty,
                mobilePhone = address.mobilePhone,
                notes = address.notes ?? string.Empty
            } };
            // The cache entry is removed only after this request completes. If the request throws,
            // the method stops and the cached list is kept.
            await _chupacabraService.AddUserAddress(request, CancellationTokenFeature.Token);
            // The key is built from the user service's UserId at this moment, so it matches the
            // key FeatureUserGetAddresses reads only while the same user is set.
            _cacheService.Delete(CacheKeys.Addresses(_userService.UserId));
        }  

    }
}
