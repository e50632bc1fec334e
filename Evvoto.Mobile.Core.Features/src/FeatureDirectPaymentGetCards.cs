/*
 * Returns the current user's saved cards through the cache service's GetOrFetchLatest. The cache
 * key includes the user id, and the fetch delegate is the backend's card list call bound to the
 * feature's cancellation token.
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
    public class FeatureDirectPaymentGetCards : CancellableFeature, IFeaturePaymentGetCards
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureDirectPaymentGetCards(IChupacabraService chupacabraService = null, ICacheService cacheService = null, IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task<List<ApiUserCreditCard>> Execute()
        {
            // Because the key carries the user id, each user's cards are cached apart. The last
            // argument is an empty string, whereas the payment configuration lookup passes
            // "Session" in the same position.
            return await _cacheService.GetOrFetchLatest<List<ApiUserCreditCard>>(CacheKeys.UserCreditCards(_userService.UserId), async () =>
            {
                return await _chupacabraService.GetMyCreditCards(CancellationToken.Token);
            }, null, "");
        }
    }
}
