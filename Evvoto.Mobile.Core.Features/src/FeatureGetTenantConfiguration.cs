/*
 * Two interchangeable tenant configuration features that return a result without sending any
 * request. One always returns an empty list, and the other returns a fixed list of two tenant
 * hosts.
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
    public class FeatureGetEmptyTenantConfiguration : CancellableFeature, IFeatureGetTenantConfiguration
    {
        public FeatureGetEmptyTenantConfiguration ( )
        {
        }
        
        public async Task <List <string >> Execute ( )
        {
            // Returns a new empty list on each call, completed synchronously.
            return new List<string>();
        }
    }
    public class FeatureGetTenantConfiguration : CancellableFeature, IFeatureGetTenantConfiguration
    {
        public FeatureGetTenantConfiguration ( )
        {
        }
        
        public async Task <List <string >> Execute ( )
        {
            // Returns a fresh list on each call, so callers may change it without affecting later
            // calls.
            return new List<string>(){"tenant-one.example", "tenant-two.example"};
        }
    }
}
