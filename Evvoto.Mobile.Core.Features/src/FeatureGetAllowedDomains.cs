/*
 * Fetches the list of allowed domains from the service and returns it as strings. The base class
 * token cancels the request when the connection drops.
 */
using System.Collections.Generic ;
using System.Threading.Tasks ;
using Evvoto.Chupacabra ;
using Evvoto.Mobile.Core.Interfaces ;
using Evvoto.Mobile.Core.Interfaces.Features ;
using Newtonsoft.Json ;
using Splat ;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureGetAllowedDomains : CancellableFeature, IFeatureGetAllowedDomains
    {
        private readonly IChupacabraService _chupacabraService ;
        private readonly ICacheService _cacheService ;

        public FeatureGetAllowedDomains (IChupacabraService chupacabraService = null, ICacheService cacheService = null )
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService <IChupacabraService >( ) ;
            _cacheService = cacheService ?? Locator.Current.GetService <ICacheService >( ) ;
        }

        public async Task <List <string >> Execute ( )
        {
            // The reply must be a JSON array of strings; a JSON null yields null, not an empty
            // list.
            return JsonConvert.DeserializeObject <List <string >>(await _chupacabraService.GetAllowedDomains (CancellationToken.Token ) ) ;
        }
    }
}
