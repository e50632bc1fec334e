/*
 * Serves location data through the cache service, which returns a cached value or fetches it from
 * the Chupacabra service using the cancellation token of the base class. GetAll keeps only
 * locations whose enabled field is the string "true". The single-location and user-location
 * lookups return the cached or fetched value unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Services.Base;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class LocationService : CancellableService, ILocationService
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;

        public LocationService(
            IChupacabraService chupacabraService = null,
            ICacheService cacheService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
        }

        public async Task<IEnumerable<ApiLocation>> GetAll()
        {
            return (await _cacheService.GetOrFetchLatest<IEnumerable<ApiLocation>>(CacheKeys.LocationsKey,
                    () => _chupacabraService.GetLocations(CancellationToken.Token)))
                .Where(x => x.enabled.Equals("true"))
                .ToList();
        }

        public Task<ApiCurrentLocation> GetUserLocation(int userId)
        {
            // The cache key includes the user id, so each user's location is cached separately.
            return _cacheService.GetOrFetchLatest<ApiCurrentLocation>(CacheKeys.UserLocationKey(userId),
                () => _chupacabraService.GetLocationByUserId(userId, CancellationToken.Token));
        }

        public Task<ApiLocation> Get(int locationId)
        {
            return _cacheService.GetOrFetchLatest<ApiLocation>(CacheKeys.Location(locationId),
                () => _chupacabraService.GetLocationById(locationId, CancellationToken.Token));
        }
    }
}
