/*
 * Deletes a saved card on the backend, drops it from the user's cached card list and clears its
 * cached expiration entry. When the card being removed is the default and other cards exist, the
 * first non-default card is made the default first. The list is then read again, because the
 * set-default feature has rewritten it.
 */
using System.Linq;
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
    public class FeatureDirectPaymentRemoveCard : CancellableFeature, IFeaturePaymentRemoveCard
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureDirectPaymentRemoveCard(IChupacabraService chupacabraService = null, ICacheService cacheService = null, IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task Execute(ApiUserCreditCard card)
        {
            var cards = _cacheService.Get<List<ApiUserCreditCard>>(CacheKeys.UserCreditCards(_userService.UserId), null) ?? new List<ApiUserCreditCard>();

            // For example, with cards A (default) and B cached, removing A first makes B the
            // default. With only A cached, no card is promoted.
            if (card.isDefault && cards.Count > 1)
            {
                var alternative = cards.FirstOrDefault(x => !x.isDefault);

                await Locator.Current.GetService<IFeaturePaymentSetDefaultCard>().Execute(alternative);

                // Reading again picks up the default flags the set-default feature just wrote, so
                // they are kept when the list is saved below.
                cards = _cacheService.Get<List<ApiUserCreditCard>>(CacheKeys.UserCreditCards(_userService.UserId), null);
            }

            // The server delete runs before the cached list is changed, so if it throws the list
            // keeps the card (any default change above has already happened).
            await _chupacabraService.DeleteUserCreditCard(card.cardId, CancellationToken.Token);

            // The card is found by card token, not by object reference or cardId.
            cards.Remove(cards.FirstOrDefault(x => x.cardToken.Equals(card.cardToken)));
            _cacheService.Set(CacheKeys.UserCreditCards(_userService.UserId), JsonConvert.SerializeObject(cards));

            // The expiration entry is keyed by card token, so it has to be cleared separately from
            // the list.
            _cacheService.Delete(CacheKeys.CardExpiration(card.cardToken));
        }
    }
}
