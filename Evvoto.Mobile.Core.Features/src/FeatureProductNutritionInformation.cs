/*
 * Returns nutrition data for one product through the cache service's GetOrFetchLatest. The key is
 * CacheKeys.Nutrition for the product id, and the fetch delegate calls
 * GetProductNutritionInformation on the Chupacabra service with the inherited cancellation token.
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
    public class FeatureProductNutritionInformation : CancellableFeature, IFeatureProductNutritionalInformation
    {
        readonly IChupacabraService _chupacabraService;
        readonly ICacheService _cacheService;

        /// <summary>
        /// Null arguments are taken from Splat's Locator.Current instead.
        /// </summary>
        public FeatureProductNutritionInformation(IChupacabraService chupacabraService = null,
                                                  ICacheService cacheService = null)
        {
            _chupacabraService = chupacabraService ?? Splat.Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Splat.Locator.Current.GetService<ICacheService>();
        }

        public Task<List<ApiNutrition>> Execute(int productId)
        {
            // For product 42, both the key and the server request use 42, so entries for different
            // products never mix.
            return _cacheService.GetOrFetchLatest<List<ApiNutrition>>(CacheKeys.Nutrition(productId),
                                                 () => _chupacabraService.GetProductNutritionInformation(productId,
                                                                                                             CancellationToken.Token));
        }
    }
}
