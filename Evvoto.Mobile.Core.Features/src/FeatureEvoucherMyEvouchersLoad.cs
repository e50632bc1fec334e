/*
 * Reads the current user's e-voucher list from the cache under the key built from UserId, making
 * no server call.
 */
using System.Collections.Generic;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureEvoucherMyEvouchersLoad : CancellableFeature, IFeatureEvoucherMyEvouchersLoad
    {
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureEvoucherMyEvouchersLoad(ICacheService cacheService = null, IUserService userService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public List<ApiEvoucherUserDetails> Execute()
        {
            // A missing cache entry becomes a new empty list, so callers can enumerate the result
            // without a null check.
            return _cacheService.Get<List<ApiEvoucherUserDetails>>(CacheKeys.UserEvouchers(_userService.UserId)) ?? new List<ApiEvoucherUserDetails>();
        }
    }
}
