/*
 * Returns the current user's e-voucher list from the cache alone, with no server call, under the
 * key built from UserId. Whatever the cache yields for a missing key is passed back unchanged,
 * unlike the Load variant, which substitutes an empty list.
 */
using System.Collections.Generic;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureEvoucherMyEvouchers : CancellableFeature, IFeatureEvoucherMyEvouchers
    {
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureEvoucherMyEvouchers(ICacheService cacheService = null, IUserService userService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public List<ApiEvoucherUserDetails> Execute()
        {
            return _cacheService.Get<List<ApiEvoucherUserDetails>>(CacheKeys.UserEvouchers(_userService.UserId));
        }
    }
}
