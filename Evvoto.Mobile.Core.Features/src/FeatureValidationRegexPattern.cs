/*
 * Supplies the password validation pattern, read through the cache under CacheKeys.PasswordRegex,
 * with the tenant configuration request passed in as the fetch delegate.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureValidationRegexPattern : CancellableFeature, IFeatureValidationRegexPattern
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;

        public FeatureValidationRegexPattern(IChupacabraService chupacabraService = null, ICacheService cacheService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
        }

        public async Task<string> Execute()
        {
            // The network request is wrapped in a lambda, so it only runs if the cache service
            // invokes it. Whatever string comes back is used directly as the pattern.
            var regex = await _cacheService.GetOrFetchLatest<string>(
                CacheKeys.PasswordRegex,
                () => _chupacabraService.GetTenantConfiguration(Mobile.Core.CancellationToken.Token));
            // A null, empty or whitespace pattern raises ChupacabraException instead of being
            // returned, so callers never receive a blank pattern and must be ready to handle the
            // exception.
            if (string.IsNullOrWhiteSpace(regex))
            {
                throw new ChupacabraException(new ChupacabraError
                {
                    Message = "Tenant configuration not found"
                });
            }
            return regex;
        }
    }
}
