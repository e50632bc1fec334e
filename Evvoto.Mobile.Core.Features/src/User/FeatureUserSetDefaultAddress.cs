/*
 * Marks one of the user's addresses as default on the server, then deletes the cached address list
 * stored under the current user's key. The two steps must stay in that order.
 */
using System;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Splat;

namespace Evvoto.Mobile.Core.Features.User
{
    public class FeatureUserSetDefaultAddress : CancellableFeature, IFeatureUserSetDefaultAddress 
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureUserSetDefaultAddress(
            IChupacabraService chupacabraService = null,
            ICacheService cacheService = null,
            IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }
        
        public async Task Execute(int addressId)
        {
            // The delete follows the await, so if the server call throws, the cached list is kept
            // and is only dropped once the change has gone through.
            await _chupacabraService.SetDefaultUserAddress(addressId, CancellationToken.Token);
            // The key is built from the user id read at this point, after the await, and removes
            // only that user's entry.
            _cacheService.Delete(CacheKeys.Addresses(_userService.UserId));
        }
    }
}
