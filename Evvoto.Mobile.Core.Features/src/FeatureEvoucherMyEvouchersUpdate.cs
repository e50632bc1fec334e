/*
 * Fetches the current user's e-vouchers from the service, stores the raw reply text in the cache
 * under the user's key, and returns the list as read back from the cache. Set must run before Get
 * so that the returned list reflects the fresh reply.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureEvoucherMyEvouchersUpdate : CancellableFeature, IFeatureEvoucherMyEvouchersUpdate
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureEvoucherMyEvouchersUpdate(IChupacabraService chupacabraService = null, ICacheService cacheService = null, IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task<List<ApiEvoucherUserDetails>> Execute()
        {
            var evouchers = await _chupacabraService.GetMyEvouchers(CancellationToken.Token);
            var value = JsonConvert.DeserializeObject<List<ApiEvoucherUserDetails>>(evouchers);
            // Only a non-empty reply replaces the cached entry; an empty one leaves the earlier
            // entry in place, so the method then returns the older list.
            if(!string.IsNullOrEmpty(evouchers)) _cacheService.Set(CacheKeys.UserEvouchers(_userService.UserId), evouchers,null,null, DateTimeOffset.UtcNow);
            // The result comes from the cache rather than from the reply, and a missing entry
            // yields an empty list.
            return _cacheService.Get<List<ApiEvoucherUserDetails>>(CacheKeys.UserEvouchers(_userService.UserId)) ?? new List<ApiEvoucherUserDetails>();
        }
    }
}
