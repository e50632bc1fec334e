/*
 * Deletes the account by awaiting DeleteAccount on IChupacabraService with the shared cancellation
 * token.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using Splat;
using CancellationTokenFeature = Evvoto.Mobile.Core.CancellationToken;

namespace Evvoto.Mobile.Core.Features.User
{
    public class FeatureUserDeleteAccount : CancellableFeature, IFeatureUserDeleteAccount
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;
        public FeatureUserDeleteAccount(
            IChupacabraService chupacabraService = null,
            ICacheService cacheService = null,
            IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task Execute()
        {
                // No argument identifies the account, so the service decides which account is
                // deleted. The task completes when the call does, and an exception from the call
                // reaches the caller through the returned task.
                await _chupacabraService.DeleteAccount( CancellationTokenFeature.Token);
        }
    }
}
