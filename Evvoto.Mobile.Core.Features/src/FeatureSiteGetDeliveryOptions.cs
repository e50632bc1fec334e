/*
 * Returns the delivery options for the current user's site through the cache service's
 * GetOrFetchLatest, keyed per site by CacheKeys.SiteDeliveryOptions and fetched with
 * GetSiteDeliveryOptions. The site id is read from the user service on every call, so after the
 * user's site changes, the next call uses the new site's key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureSiteGetDeliveryOptions : CancellableFeature, IFeatureSiteGetDeliveryOptions
    {
        readonly ICacheService _cacheService;
        readonly IChupacabraService _chupacabraService;
        readonly IUserService _userService;

        public FeatureSiteGetDeliveryOptions(ICacheService cacheService = null,
                                             IChupacabraService chupacabraService = null,
                                             IUserService userService = null)
        {
            _cacheService = cacheService ?? Splat.Locator.Current.GetService<ICacheService>();
            _chupacabraService = chupacabraService ?? Splat.Locator.Current.GetService<IChupacabraService>();
            _userService = userService ?? Splat.Locator.Current.GetService<IUserService>();
        }

        public Task<List<ApiDeliveryOptions>> Execute()
        {
            // SiteId is read once for the key and again inside the fetch delegate, which passes it
            // to the server with the inherited token.
            return _cacheService.GetOrFetchLatest<List<ApiDeliveryOptions>>(CacheKeys.SiteDeliveryOptions(_userService.SiteId),
                                                        () => _chupacabraService.GetSiteDeliveryOptions(
                                                            _userService.SiteId, CancellationToken.Token));
        }
    }
}
