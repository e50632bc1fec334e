/*
 * Downloads the filtered admin e-voucher list, deserializes it and caches every entry as its own
 * JSON record, keyed by card data when present and by voucher id otherwise. An empty body or an
 * empty or null list ends the run with nothing written.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureEvoucherAdminGetFiltered : CancellableFeature, IFeatureEvoucherAdminGetFiltered
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;

        public FeatureEvoucherAdminGetFiltered(IChupacabraService chupacabraService = null, ICacheService cacheService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
        }

        public async Task Execute()
        {
            var evouchersString = await _chupacabraService.GetFilteredAdminEvouchers(CancellationToken.Token);
            if (string.IsNullOrEmpty(evouchersString)) return;

            var evouchers = JsonConvert.DeserializeObject<System.Collections.Generic.List<ApiEvoucherAdminDetailed>>(evouchersString);
            if (evouchers == null || !evouchers.Any()) return;
            // Unlike the full admin fetch, nothing is filtered out here: each entry is saved,
            // including those without card data or with a zero amount.
            evouchers.ForEach(Save);
        }

        private void Save(ApiEvoucherAdminDetailed evoucher)
        {
            var data = evoucher.cardDetails?.data;
            var json = JsonConvert.SerializeObject(evoucher);
            // Two entries sharing the same card data value, or the same voucher id, call Set with
            // the same key.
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
