/*
 * Supplies the list of contact methods by reading it through the cache service, with the
 * Chupacabra GetContactMethods call passed in as the fetch delegate.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using Splat;
using CancellationTokenFeature = Evvoto.Mobile.Core.CancellationToken;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureUserGetContactMethods : CancellableFeature, IFeatureUserGetContactMethods
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;

        public FeatureUserGetContactMethods(IChupacabraService chupacabraService = null, ICacheService cacheService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
        }

        /// <summary>
        /// The network call is wrapped in a lambda, so it only runs if ICacheService invokes it;
        /// when and how often that happens is decided by GetOrFetchLatest. CacheKeys.ContactMethods
        /// takes no user or card id, unlike the address and transaction-history keys, so one entry
        /// serves every caller.
        /// </summary>
        public Task<List<ApiContactMethod>> Execute() =>
            _cacheService.GetOrFetchLatest<List<ApiContactMethod>>(
                   CacheKeys.ContactMethods,
                   () => _chupacabraService.GetContactMethods(CancellationTokenFeature.Token));
    }
}
