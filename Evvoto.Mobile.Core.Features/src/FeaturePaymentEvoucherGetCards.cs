/*
 * Returns the user's e-voucher cards. With direct payment for e-vouchers turned off, it only reads
 * the local cache entry and returns an empty list when nothing is stored. With it on, it uses
 * GetOrFetchLatest with the same backend card call as the regular feature, under the e-voucher
 * key.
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
    public class FeaturePaymentEvoucherGetCards : CancellableFeature, IFeaturePaymentEvoucherGetCards
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IAppConfig _appConfig;
        private readonly IUserService _userService;

        public FeaturePaymentEvoucherGetCards(IChupacabraService chupacabraService = null, ICacheService cacheService = null, IAppConfig appConfig = null, IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task<List<ApiUserCreditCard>> Execute()
        {
            // On this path the backend is never contacted, so the result depends only on what is
            // cached under this user's e-voucher key.
            if (!_appConfig.EnableDirectPaymentForEvoucher)
            {
                return _cacheService.Get<List<ApiUserCreditCard>>(CacheKeys.UserEvoucherCreditCards(_userService.UserId), null) ?? new List<ApiUserCreditCard>();
            }

            // The fetch delegate is the same call the regular card feature uses; only the cache
            // key differs.
            return await _cacheService.GetOrFetchLatest<List<ApiUserCreditCard>>(CacheKeys.UserEvoucherCreditCards(_userService.UserId), async () =>
            {
                return await _chupacabraService.GetMyCreditCards(CancellationToken.Token);
            }, null, "");
        }
    }
}
