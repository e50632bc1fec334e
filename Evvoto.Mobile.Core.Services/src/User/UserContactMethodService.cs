/*
 * Fetches the available contact methods and merges them into a cache keyed by contactMethodId,
 * returning the fetched list as well.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using DynamicData;
using Splat;

namespace Evvoto.Mobile.Core.Services.User
{
    public class UserContactMethodService : Base.CancellableService, IUserContactMethodService
    {
        private readonly IFeatureUserGetContactMethods _featureUserGetContactMethods;

        public SourceCache<ApiContactMethod, int> ContactMethods { get; }
        
        public UserContactMethodService(IFeatureUserGetContactMethods featureUserGetContactMethods = null)
        {
            _featureUserGetContactMethods = featureUserGetContactMethods ?? Locator.Current.GetService<IFeatureUserGetContactMethods>();
            ContactMethods = new SourceCache<ApiContactMethod, int>(x => x.contactMethodId);
        }

        public async Task<List<ApiContactMethod>> GetContactMethods()
        {
            var methods = await _featureUserGetContactMethods.Execute();

            // Merges without clearing, so a method missing from a later fetch stays in the cache,
            // and one with a repeated id is updated in place.
            ContactMethods.AddOrUpdate(methods);
            
            return methods;
        }
    }
}
