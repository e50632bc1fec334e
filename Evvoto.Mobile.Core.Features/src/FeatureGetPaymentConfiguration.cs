/*
 * Loads the payment configuration through the cache service's GetOrFetchLatest under one fixed
 * key. The fetch delegate is the backend configuration call, bound to the feature's cancellation
 * token.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureGetPaymentConfiguration : CancellableFeature, IFeatureGetPaymentConfiguration
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;

        public FeatureGetPaymentConfiguration(IChupacabraService chupacabraService = null, ICacheService cacheService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
        }

        public async Task<ApiPaymentConfiguration> Execute()
        {
            // The key has no user id, so one configuration entry serves every user. The last
            // argument is "Session", while the card lookups pass an empty string there.
            return await _cacheService.GetOrFetchLatest<ApiPaymentConfiguration>(CacheKeys.PaymentConfigurations, async () =>
            {
                return await _chupacabraService.GetPaymentConfigurations(CancellationToken.Token);
            }, null, "Session");
        }
    }
}
