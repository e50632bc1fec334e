/*
 * Returns the rewards meant for mobile, each with its attribute list attached. The reward list
 * comes through the cache service's GetOrFetchLatest under a shared key. Each reward's attributes
 * come the same way under a key per reward id, with the Chupacabra service as the fetch source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureOfferGetMobileRewards : CancellableFeature, IFeatureOfferGetMobileRewards
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;

        public FeatureOfferGetMobileRewards(IChupacabraService chupacabraService = null, ICacheService cacheService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService      = cacheService      ?? Locator.Current.GetService<ICacheService>();
        }

        public async Task<List<ApiReward>> Execute()
        {
            var rewards = await _cacheService.GetOrFetchLatest<List<ApiReward>>(CacheKeys.Rewards, () => _chupacabraService.GetMobileRewards(CancellationToken.Token), null, "Session");

            // The filter runs after attributes are attached and keeps only rewards whose
            // showOnMobile is exactly the string "true", since Equals here is case-sensitive.
            return (await GetAttributes(rewards)).Where(x => x.showOnMobile.Equals("true")).ToList();
        }

        private async Task<List<ApiReward>> GetAttributes(List<ApiReward> rewards)
        {
            // Attributes are fetched one reward at a time and stored on the reward objects
            // themselves, so the returned list holds the same instances that came in.
            foreach (var reward in rewards)
            {
                reward.rewardAttributes = await _cacheService.GetOrFetchLatest<List<ApiRewardAttribute>>(CacheKeys.RewardAttribute(reward.rewardId), () => _chupacabraService.GetRewardAttributes(reward.rewardId, CancellationToken.Token), null, "Session");
            }

            return rewards;
        }
    }
}
