/*
 * Deletes one address by id on the server, then removes the current user's cached address list, in
 * the same way as FeatureUserAddAddress.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using Splat;
using CancellationTokenFeature = Evvoto.Mobile.Core.CancellationToken;

namespace Evvoto.Mobile.Core.Features.User
{
    public class FeatureUserDeleteAddress : CancellableFeature, IFeatureUserDeleteAddress
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;
        public FeatureUserDeleteAddress(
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
                // The address id is sent as given.
                await _chupacabraService.DeleteUserAddress(addressId, CancellationTokenFeature.Token);
                // Runs only after the delete succeeds, so a failed request leaves the cache
                // untouched. The whole per-user list is dropped rather than one entry removed from
                // it.
                _cacheService.Delete(CacheKeys.Addresses(_userService.UserId));
        }
    }
}
