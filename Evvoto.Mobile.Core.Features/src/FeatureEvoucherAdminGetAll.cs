/*
 * Downloads the admin e-voucher list from the service, deserializes it and writes each qualifying
 * entry into the cache as its own JSON record. Execute stops quietly on an empty body or on an
 * empty or null list. Save picks the cache key by whether the entry carries card data, and
 * otherwise uses the voucher id. Both services come from the constructor or, when not passed, from
 * the Splat locator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureEvoucherAdminGetAll : CancellableFeature, IFeatureEvoucherAdminGetAll
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;

        public FeatureEvoucherAdminGetAll(IChupacabraService chupacabraService = null, ICacheService cacheService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
        }

        public async Task Execute()
        {
            var evouchersAdmin = await _chupacabraService.GetAdminEvouchers(CancellationToken.Token);
            // An empty or null body ends the run with nothing cached and no error raised.
            if (string.IsNullOrEmpty(evouchersAdmin)) return;

            var response = JsonConvert.DeserializeObject<List<ApiEvoucherAdminDetailed>>(evouchersAdmin);
            if (response == null || !response.Any()) return;
            // Keeps only entries whose card data is set and whose amount is above zero; a null
            // entry, null card details or a null amount all fail, since a lifted comparison with
            // null is false.
            response.Where(x => x?.cardDetails?.data != null && x?.cardDetails?.amount > 0).ToList().ForEach(Save);
        }

        private void Save(ApiEvoucherAdminDetailed evoucher)
        {
            var data = evoucher.cardDetails?.data;
            // The whole entry, not just its card data, is serialized as the cached value.
            var json = JsonConvert.SerializeObject(evoucher);
            if (data == null)
            {
                var id = evoucher.evoucher.voucherId;
                _cacheService.Set(CacheKeys.AdminEvoucher(id),json, null,"EVoucher" , DateTimeOffset.UtcNow);
            }
            else
            {
                _cacheService.Set(CacheKeys.AdminEmailEvoucher(data),json, null,"EVoucher" , DateTimeOffset.UtcNow);
            }
        }
    }
}
