/*
 * Returns the city list through the cache service under one fixed key, so every call shares the
 * same cache entry whatever the user. The remote fetch is wrapped in a delegate and runs only when
 * the cache service invokes it.
 */
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Splat;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.Features.User
{
    public class FeatureUserGetCities : CancellableFeature, IFeatureUserGetCities 
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;

        public FeatureUserGetCities(IChupacabraService chupacabraService = null, ICacheService cacheService = null)
        {
            // A null argument falls back to the Splat locator.
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
        }
        
        public Task<List<ApiCity>> Execute()
        {
            return _cacheService.GetOrFetchLatest<List<ApiCity>>(
                CacheKeys.Cities,
                () => _chupacabraService.GetCities(CancellationToken.Token));
        }
    }
}
