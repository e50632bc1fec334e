/*
 * Adds a card to the user's e-voucher card list, which is cached under its own key apart from the
 * regular card list. The backend is called only when the app config enables direct payment for
 * e-vouchers. Otherwise the card passed in is cached without any server call. After the list is
 * appended and written, a sole card that is not flagged default goes to the e-voucher set-default
 * feature.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;
using System.Linq;

namespace Evvoto.Mobile.Core.Features
{
    public class FeaturePaymentEvoucherAddCard : CancellableFeature, IFeaturePaymentEvoucherAddCard
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IAppConfig _appConfig;
        private readonly IUserService _userService;

        public FeaturePaymentEvoucherAddCard(IChupacabraService chupacabraService = null, ICacheService cacheService = null, IAppConfig appConfig = null, IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task Execute(ApiUserCreditCard card)
        {
            // With the flag on, the server reply replaces the card; with it off, the caller's
            // object is stored unchanged.
            if (_appConfig.EnableDirectPaymentForEvoucher)
            {
                card = await Post(card);
            }

            // Uses the e-voucher key, not the regular card key, so the two lists never mix in the
            // cache.
            var cards = _cacheService.Get<List<ApiUserCreditCard>>(CacheKeys.UserEvoucherCreditCards(_userService.UserId), null) ?? new List<ApiUserCreditCard>();
            cards.Add(card);

            _cacheService.Set(CacheKeys.UserEvoucherCreditCards(_userService.UserId), JsonConvert.SerializeObject(cards));

            if (cards.Count == 1)
            {
                // Uses the e-voucher set-default feature, which works on this list rather than the
                // regular one.
                if (!cards.Any(x => x.isDefault)) await Locator.Current.GetService<IFeaturePaymentEvoucherSetDefaultCard>().Execute(card);
            }
        }

        /// <summary>
        /// Unlike the regular add features, this request carries no transaction details (receipt
        /// id, payment reference, amount).
        /// </summary>
        private async Task<ApiUserCreditCard> Post(ApiUserCreditCard card)
        {
            var json = await _chupacabraService.PostUserCreditCard(new Chupacabra.Models.Request.PostUserCreditCard
            {
                CardId = card.cardId,
                UserId = card.userId,
                CardToken = card.cardToken,
                LastDigits = card.lastDigits,
                CardType = card.cardType,
                IsDefault = card.isDefault,
                ConsumerReference = card.consumerReference,
                ConsumerToken = card.consumerToken,
            }, CancellationToken.Token);

            return JsonConvert.DeserializeObject<ApiUserCreditCard>(json);
        }
    }
}
