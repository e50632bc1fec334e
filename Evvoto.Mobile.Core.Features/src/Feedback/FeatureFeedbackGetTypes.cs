/*
 * Returns the list of feedback types by handing the cache service a fixed key and a deferred
 * fetch. The cache service decides whether the remote service is called. The remote call runs only
 * when the cache service invokes the delegate, not when the feature is built.
 */
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Splat;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.Features.Feedback
{
    public class FeatureFeedbackGetTypes : CancellableFeature, IFeatureFeedbackGetTypes
    {
        private readonly ICacheService _cacheService;
        private readonly IChupacabraService _chupacabraService;

        public FeatureFeedbackGetTypes(
            ICacheService cacheService = null, 
            IChupacabraService chupacabraService = null)
        {
            // A null argument falls back to the Splat locator, and an injected service always
            // wins.
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }

        public Task<List<ApiFeedbackType>> Execute()
        {
            return _cacheService.GetOrFetchLatest<List<ApiFeedbackType>>(
                CacheKeys.FeedbackTypes,
                () => _chupacabraService.GetFeedbackTypes(CancellationToken.Token));
        }
    }
}
