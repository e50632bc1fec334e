/*
 * Fetches the e-vouchers on offer from the service and returns them deserialized as a list.
 * Execute reads straight from the service on every call and does nothing with the cache.
 */
using System.Collections.Generic;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;
using System;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureEvoucherGetAvailable : CancellableFeature, IFeatureEvoucherGetAvailable
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;

        public FeatureEvoucherGetAvailable(IChupacabraService chupacabraService = null,
            ICacheService cacheService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
        }

        public async Task<List<ApiEvoucher>> Execute()
        {
            var evoucherString = await _chupacabraService.GetAvailableEvouchers(CancellationToken.Token);
            // The reply text is deserialized as is, and the resulting list, which can be null,
            // goes back to the caller.
            return JsonConvert.DeserializeObject<List<ApiEvoucher>>(evoucherString);
        }
    }
}
