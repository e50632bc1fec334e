/*
 * Removes a card from the current user's cached credit card list. If the card being removed is the
 * default and other cards exist, it first makes another card the default through
 * IFeaturePaymentSetDefaultCard. After that, only cache entries change here: the card list and the
 * removed card's expiration entry.
 */
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeaturePaymentRemoveCard : CancellableFeature, IFeaturePaymentRemoveCard
    {
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeaturePaymentRemoveCard(ICacheService cacheService = null, IUserService userService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }
        public async Task Execute(ApiUserCreditCard card)
        {
            // A missing list is replaced by an empty one.
            var userCards = _cacheService.Get<System.Collections.Generic.List<ApiUserCreditCard>>(CacheKeys.UserCreditCards(_userService.UserId), null) ?? new System.Collections.Generic.List<ApiUserCreditCard>();

            // Example: removing the default card A from [A, B, C] picks B, the first card that is
            // not the default.
            if (card.isDefault && userCards.Count > 1)
            {
                var alternative = userCards.FirstOrDefault(x => !x.isDefault);
                await Locator.Current.GetService<IFeaturePaymentSetDefaultCard>().Execute(alternative);
                // Re-read because the set-default feature rewrote the cached list; saving the old
                // copy instead would overwrite its change.
                userCards = _cacheService.Get<System.Collections.Generic.List<ApiUserCreditCard>>(CacheKeys.UserCreditCards(_userService.UserId),
                                                null);
            }

            userCards.Remove(userCards.FirstOrDefault(x => x.cardToken.Equals(card.cardToken)));

            _cacheService.Set(CacheKeys.UserCreditCards(_userService.UserId), JsonConvert.SerializeObject(userCards));
            _cacheService.Delete(CacheKeys.CardExpiration(card.cardToken));
        }
    }
}
