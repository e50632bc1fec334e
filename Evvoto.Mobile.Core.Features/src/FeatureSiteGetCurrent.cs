/*
 * Finds the site the current user is at. It reads the same Sites entry as FeatureSiteGetAll, with
 * the same "Session" tag and GetSites fetch, and picks the first site whose siteId equals the user
 * service's SiteId.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureSiteGetCurrent : CancellableFeature, IFeatureSiteGetCurrent
    {
        private readonly ICacheService _cacheService;
        private readonly IChupacabraService _chupacabraService;
        private readonly IUserService _userService;

        public FeatureSiteGetCurrent(ICacheService cacheService = null, IChupacabraService chupacabraService = null, IUserService userService = null)
        {
            _cacheService = cacheService ?? Splat.Locator.Current.GetService<ICacheService>();
            _chupacabraService = chupacabraService ?? Splat.Locator.Current.GetService<IChupacabraService>();
            _userService = userService ?? Splat.Locator.Current.GetService<IUserService>();
        }

        public async Task<ApiSite> Execute()
        {
            var sites = await _cacheService.GetOrFetchLatest<IEnumerable<ApiSite>>(CacheKeys.Sites, () => _chupacabraService.GetSites(CancellationToken.Token), tag: "Session");
            // Disabled sites are not filtered out here. If no siteId matches, FirstOrDefault
            // returns default(ApiSite).
            return sites.FirstOrDefault(x => 
                x.siteId == _userService.SiteId);
        }
    }
}
