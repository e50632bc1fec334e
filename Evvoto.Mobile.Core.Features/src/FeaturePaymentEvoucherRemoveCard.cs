/*
 * Removes a card from the user's e-voucher list. A default card is replaced by another card first
 * when one exists, and the server delete runs only if direct payment for e-vouchers is enabled.
 * The list is then saved without the card, and the card's expiration entry is cleared.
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
    public class FeaturePaymentEvoucherRemoveCard : CancellableFeature, IFeaturePaymentEvoucherRemoveCard
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IAppConfig _appConfig;
        private readonly IUserService _userService;

        public FeaturePaymentEvoucherRemoveCard(IChupacabraService chupacabraService = null, ICacheService cacheService = null, IAppConfig appConfig = null, IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task Execute(ApiUserCreditCard card)
        {
            var cards = _cacheService.Get<List<ApiUserCreditCard>>(CacheKeys.UserEvoucherCreditCards(_userService.UserId), null) ?? new List<ApiUserCreditCard>();

            // For example, with cards A (default) and B cached, removing A makes B the default
            // first. With only A cached, nothing is promoted.
            if (card.isDefault && cards.Count > 1)
            {
                var alternative = cards.FirstOrDefault(x => !x.isDefault);

                // FirstOrDefault returns null when no cached card is non-default; that case skips
                // promotion instead of passing null on.
                if (alternative != null)
                {
                    await Locator.Current.GetService<IFeaturePaymentEvoucherSetDefaultCard>().Execute(alternative);
                }

                // Re-read so the flags written by the set-default feature are kept when the list
                // is saved below.
                cards = _cacheService.Get<List<ApiUserCreditCard>>(CacheKeys.UserEvoucherCreditCards(_userService.UserId), null);
            }

            // With the flag off, the card exists only in the local cache, so only the cache is
            // updated.
            if (_appConfig.EnableDirectPaymentForEvoucher)
            {
                await Delete(card.cardId);
            }

            // The card is matched by token, and the list is saved whether or not a match was
            // found.
            cards.Remove(cards.FirstOrDefault(x => x.cardToken.Equals(card.cardToken)));
            _cacheService.Set(CacheKeys.UserEvoucherCreditCards(_userService.UserId), JsonConvert.SerializeObject(cards));

            _cacheService.Delete(CacheKeys.CardExpiration(card.cardToken));
        }

        /// <summary>
        /// Wraps the backend delete so it runs under the feature's cancellation token.
        /// </summary>
        private async Task Delete(int cardId)
        {
            await _chupacabraService.DeleteUserCreditCard(cardId, CancellationToken.Token);
        }
    }
}
