/*
 * Supplies the current user's addresses through ICacheService, keyed by the user id, with
 * GetUserAddresses as the fetch delegate. FeatureUserAddAddress and FeatureUserDeleteAddress
 * delete this same key after they change addresses, so the list here stays in step with those
 * changes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using Splat;
using CancellationTokenFeature = Evvoto.Mobile.Core.CancellationToken;

namespace Evvoto.Mobile.Core.Features.User
{
    public class FeatureUserGetAddresses : CancellableFeature, IFeatureUserGetAddresses
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureUserGetAddresses(
            IChupacabraService chupacabraService = null,
            ICacheService cacheService = null,
            IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task<List<ApiUserAddress>> Execute()
        {
            // UserId is read on every call, so a change of user gives a different key. The lambda
            // defers the network request until the cache service invokes it, and the resulting
            // task is awaited and returned unchanged.
            return await _cacheService.GetOrFetchLatest<List<ApiUserAddress>>(
                CacheKeys.Addresses(_userService.UserId),
                () => _chupacabraService.GetUserAddresses(CancellationTokenFeature.Token));
        }
            
        
    }
}
