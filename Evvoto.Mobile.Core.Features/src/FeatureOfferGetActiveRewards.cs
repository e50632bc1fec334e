/*
 * Returns the active rewards for the current user's site and card through the cache. The service
 * call serves as the fetch under a key built from the same site and card ids. Services come from
 * the constructor or, when not passed, from the Splat locator.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureOfferGetActiveRewards : CancellableFeature, IFeatureOfferGetActiveRewards
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureOfferGetActiveRewards(IChupacabraService chupacabraService = null, ICacheService cacheService = null, 
            IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public Task<List<ApiCardReward>> Execute()
        {
            return _cacheService.GetOrFetchLatest<List<ApiCardReward>>(CacheKeys.ActiveRewards(_userService.SiteId, _userService.CardId), () =>
            {
                // The lambda reads SiteId and CardId when the cache invokes it, not when Execute
                // builds the key, so the two reads happen at different moments.
                return _chupacabraService.GetActiveRewards(_userService.SiteId, _userService.CardId, CancellationToken.Token);
            }, null, "", null);
        }
    }
}
