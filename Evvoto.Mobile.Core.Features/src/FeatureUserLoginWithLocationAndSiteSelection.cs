/*
 * Logs a user in and assigns them a location and site: requests a token, loads the current user,
 * then the locations and sites, and finally stores the ids in IUserService and caches the raw user
 * and token replies under user-specific keys. The requests are awaited one at a time in a fixed
 * order, token first. Any failure or the empty-list check throws before the user service or the
 * cache is touched, so a failed login leaves stored state as it was.
 */
using System.Linq;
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
    public class FeatureUserLoginWithLocationAndSiteSelection : CancellableFeature, IFeatureUserLogin
    {
        private readonly ICacheService _cacheService;
        private readonly IChupacabraService _chupacabraService;
        private readonly IUserService _userService;

        public FeatureUserLoginWithLocationAndSiteSelection(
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
            // The token reply is kept as the raw string and only cached at the end, after
            // everything else succeeds.
            var tokenResponse = await _chupacabraService.GetToken(userName, password, CancellationTokenFeature.Token);
            var userResponse = await _chupacabraService.GetCurrentUser(CancellationTokenFeature.Token);
            var user = JsonConvert.DeserializeObject<ApiCurrentUser>(userResponse);
            var locationResponse = await _chupacabraService.GetLocations(CancellationTokenFeature.Token);
            var locations = JsonConvert.DeserializeObject<ApiLocation[]>(locationResponse);
            var sitesResponse = await _chupacabraService.GetSites(CancellationTokenFeature.Token);
            var sites = JsonConvert.DeserializeObject<ApiSite[]>(sitesResponse);
            // Throws when either list is empty.
            if (!locations.Any() || !sites.Any())
                throw new ChupacabraNoConfigured(new ChupacabraError());
			
            // The first entry with a non-zero id wins; for locations with ids 0, 7 and 9 this
            // gives 7. Sites are picked the same way on the next line.
            var locationId = locations.FirstOrDefault(x => x.locationId != 0).locationId;
            var siteId = sites.FirstOrDefault(x => x.siteId != 0).siteId;

            // This check must come before the cache writes below: a user already cached under this
            // id clears the first-login flag, and otherwise the flag is left as it was.
            if (_cacheService.Get<ApiCurrentUser>(CacheKeys.UserKey(user.userId)) != null)
                _userService.SetFirstLogin(false);

            // These setters run only after all four requests succeeded and both lists were found
            // non-empty.
            _userService.SetUserId(user.userId);
            _userService.SetOnBoardingDone(true);
            _userService.SetLocationId(locationId);
            _userService.SetSiteId(siteId);

            // The raw response strings are cached, not the parsed objects, under keys built from
            // the user id read out of the user reply.
            _cacheService.Set(CacheKeys.UserKey(user.userId), userResponse);
            _cacheService.Set(CacheKeys.UserTokenKey(user.userId), tokenResponse);
        }
    }
}
