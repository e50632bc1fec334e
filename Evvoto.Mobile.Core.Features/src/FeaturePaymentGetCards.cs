/*
 * Returns the current user's saved credit cards by calling the cache service's GetOrFetchLatest
 * with the user's UserCreditCards key and a delegate that calls the Chupacabra service's
 * GetMyCreditCards. FeaturePaymentSetDefaultCard and FeaturePaymentRemoveCard rewrite this same
 * key, so their changes are read here.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeaturePaymentGetCards : CancellableFeature, IFeaturePaymentGetCards
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IAppConfig _appConfig;
        private readonly IUserService _userService;

        /// <summary>
        /// Null arguments are resolved from Splat's Locator.Current.
        /// </summary>
        public FeaturePaymentGetCards(IChupacabraService chupacabraService = null, ICacheService cacheService = null, IAppConfig appConfig = null,
                                      IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Splat.Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Splat.Locator.Current.GetService<ICacheService>();
            _appConfig = appConfig ?? Splat.Locator.Current.GetService<IAppConfig>();
            _userService = userService ?? Splat.Locator.Current.GetService<IUserService>();
        }
        public async Task<List<ApiUserCreditCard>> Execute()
        {
            // The fetch delegate passes the cancellation token inherited from CancellableFeature
            // to the server call.
            return await _cacheService.GetOrFetchLatest<List<ApiUserCreditCard>>(CacheKeys.UserCreditCards(_userService.UserId),
                                                                                 () => _chupacabraService.GetMyCreditCards(
                                                                                     CancellationToken.Token));
        }
    }
}
