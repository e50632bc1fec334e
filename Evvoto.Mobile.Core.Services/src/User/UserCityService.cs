/*
 * Passes the city list from the backend feature straight through to the caller. It adds no caching
 * or changes of its own, and it inherits connectivity-driven cancellation from CancellableService.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Services.Base;
using DynamicData;
using Splat;

namespace Evvoto.Mobile.Core.Services.User
{
    public class UserCityService : CancellableService, IUserCityService
    {
        private readonly IFeatureUserGetCities _featureUserGetCities;
        public SourceCache<ApiCity, int> Cities { get; }

        public UserCityService(IFeatureUserGetCities featureUserGetCities = null)
        {
            _featureUserGetCities = featureUserGetCities ?? Locator.Current.GetService<IFeatureUserGetCities>();
        }
        public async Task<List<ApiCity>> GetCities()
        {
            return await _featureUserGetCities.Execute();
        }
    }
}
