/*
 * Marks one card as the default in the current user's cached e-voucher card list. When the app
 * config enables direct payment for e-vouchers, it first tells the server through the Chupacabra
 * service. That server call is awaited before the cache is touched, so if it throws, the cached
 * list stays as it was.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeaturePaymentEvoucherSetDefaultCard : CancellableFeature, IFeaturePaymentEvoucherSetDefaultCard
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IAppConfig _appConfig;
        private readonly IUserService _userService;

        /// <summary>
        /// A null argument falls back to the service registered in Splat's Locator.Current.
        /// </summary>
        public FeaturePaymentEvoucherSetDefaultCard( IChupacabraService chupacabraService = null,
            ICacheService cacheService = null,
            IAppConfig appConfig = null,
            IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }


        public async Task Execute(ApiUserCreditCard card)
        {
            var cards = _cacheService.Get<System.Collections.Generic.List<ApiUserCreditCard>>(CacheKeys.UserEvoucherCreditCards(_userService.UserId), null);
            if (_appConfig.EnableDirectPaymentForEvoucher)
            {
                await SetDefault(card.cardId);
            }
            foreach (var creditCard in cards)
            {
                // Each flag is set from a token match: with T1 as default and T2 chosen, T1
                // becomes false and T2 becomes true.
                creditCard.isDefault = creditCard.cardToken.Equals(card.cardToken);
            }

            // Writes the list back under the same key as a JSON string.
            _cacheService.Set(CacheKeys.UserEvoucherCreditCards(_userService.UserId),
                              JsonConvert.SerializeObject(cards));
        }

        private async Task SetDefault(int cardId)
        {
            await _chupacabraService.PostUserCreditCardAsDefault(cardId, CancellationToken.Token);
        }
    }
}
