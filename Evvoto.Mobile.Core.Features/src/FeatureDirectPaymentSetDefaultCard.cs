/*
 * Makes one card the user's default on the backend, then rewrites the cached card list. In that
 * list the default flag is set on every card whose token matches and cleared on all the others.
 * The add and remove features call this after they have updated the same cache entry.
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
    public class FeatureDirectPaymentSetDefaultCard : CancellableFeature, IFeaturePaymentSetDefaultCard
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureDirectPaymentSetDefaultCard(IChupacabraService chupacabraService = null, ICacheService cacheService = null, IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task Execute(ApiUserCreditCard card)
        {
            var cards = _cacheService.Get<List<ApiUserCreditCard>>(CacheKeys.UserCreditCards(_userService.UserId), null);

            // The server call comes before the flags change, so a failed request leaves the cached
            // flags as they were.
            await _chupacabraService.PostUserCreditCardAsDefault(card.cardId, CancellationToken.Token);

            foreach (var x in cards)
            {
                // Matching is by token, not cardId. For example, with cached tokens t1 and t2 and
                // a card whose token is t2, t1 becomes false and t2 true.
                x.isDefault = x.cardToken.Equals(card.cardToken);
            }

            _cacheService.Set(CacheKeys.UserCreditCards(_userService.UserId), JsonConvert.SerializeObject(cards));
        }
    }
}
