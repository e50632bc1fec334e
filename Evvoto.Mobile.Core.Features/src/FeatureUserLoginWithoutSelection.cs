/*
 * Logs a user in without choosing a location or site: requests a token, loads the current user,
 * records the user id and onboarding state in IUserService, and caches the raw user and token
 * replies. It shares IFeatureUserLogin with FeatureUserLoginWithLocationAndSiteSelection, so
 * either can be registered as the login feature.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using CancellationTokenFeature = Evvoto.Mobile.Core.CancellationToken;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureUserLoginWithoutSelection : CancellableFeature, IFeatureUserLogin
    {
        private readonly ICacheService _cacheService;
        private readonly IChupacabraService _chupacabraService;
        private readonly IUserService _userService;

        public FeatureUserLoginWithoutSelection(
            ICacheService cacheService = null,
            IChupacabraService chupacabraService = null,
            IUserService userService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task Execute(string userName, string password)
        {
            var tokenResponse = await _chupacabraService.GetToken(userName, password, CancellationTokenFeature.Token);
            var userResponse = await _chupacabraService.GetCurrentUser(CancellationTokenFeature.Token);
            var user = JsonConvert.DeserializeObject<ApiCurrentUser>(userResponse);

            // First login is cleared on every call, without the cached-user check that the
            // location-and-site variant makes.
            _userService.SetFirstLogin(false);
            // Reached only after both requests succeed; an exception from either leaves the user
            // service and the cache unchanged.
            _userService.SetUserId(user.userId);
            _userService.SetOnBoardingDone(true);

            _cacheService.Set(CacheKeys.UserKey(user.userId), userResponse);
            _cacheService.Set(CacheKeys.UserTokenKey(user.userId), tokenResponse);
        }
    }
}
