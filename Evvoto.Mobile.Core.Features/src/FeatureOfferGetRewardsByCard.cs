/*
 * Returns the current card's rewards through the cache service's GetOrFetchLatest, keyed by card
 * id, with the Chupacabra service as the fetch source.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;

using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;

using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureOfferGetRewardsByCard : CancellableFeature, IFeatureOfferGetRewardsByCard
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureOfferGetRewardsByCard(
            IChupacabraService chupacabraService = null,
            ICacheService cacheService = null,
            IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService      = cacheService      ?? Locator.Current.GetService<ICacheService>();
            _userService       = userService       ?? Locator.Current.GetService<IUserService>();
        }

		public Task<List<ApiCardReward>> Execute()
		{
			// CardId is read on each call for both the cache key and the request, so a change of
			// card switches to a different cache entry.
			return _cacheService.GetOrFetchLatest<List<ApiCardReward>>(CacheKeys.CardRewards(_userService.CardId), () => _chupacabraService.GetRewardsByCardId(_userService.CardId, CancellationToken.Token));
		}
    }
}
