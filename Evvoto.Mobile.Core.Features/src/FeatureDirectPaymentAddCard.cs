/*
 * Registers a new card with the backend and keeps the per-user card cache in step with it. Execute
 * sends the card through Post, which builds the request and parses the JSON reply. It then appends
 * the returned card to the cached list and writes the list back as a JSON string. If that card is
 * the only entry and is not flagged default, the set-default feature from the Splat locator runs
 * on it. That feature reads and rewrites the same cache entry, so the write here has to come
 * first.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureDirectPaymentAddCard : CancellableFeature, IFeaturePaymentAddCard
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IAppConfig _appConfig;
        private readonly IUserService _userService;

        /// <summary>
        /// Each dependency can be passed in, for example in tests; a null argument falls back to
        /// the instance registered with the Splat locator.
        /// </summary>
        public FeatureDirectPaymentAddCard(IChupacabraService chupacabraService = null, ICacheService cacheService = null, IAppConfig appConfig = null, IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task Execute(ApiUserCreditCard card)
        {
            // The card from the server reply replaces the caller's object, so the cache stores the
            // fields the backend sent back, not the ones submitted.
            card = await Post(card);

            // A missing cache entry comes back as null and is swapped for an empty list, so the
            // first card can still be added.
            var cards = _cacheService.Get<List<ApiUserCreditCard>>(CacheKeys.UserCreditCards(_userService.UserId), null) ?? new List<ApiUserCreditCard>();
            cards.Add(card);

            _cacheService.Set(CacheKeys.UserCreditCards(_userService.UserId), JsonConvert.SerializeObject(cards));

            // A count of 1 means the cache held no cards before this one. For example, an empty
            // cache plus this card gives 1, and if its isDefault is false it is made the default.
            if (cards.Count == 1)
            {
                if (!cards.Any(x => x.isDefault)) await Locator.Current.GetService<IFeaturePaymentSetDefaultCard>().Execute(card);
            }
        }

        /// <summary>
        /// Copies the card's fields into the request and nests receipt id (as a string), payment
        /// reference and amount as transaction details. The feature's cancellation token goes with
        /// it, so cancelling the feature aborts the call.
        /// </summary>
        private async Task<ApiUserCreditCard> Post(ApiUserCreditCard card)
        {
            var json = await _chupacabraService.PostUserCreditCard(new PostUserCreditCard
            {
                CardId = card.cardId,
                UserId = card.userId,
                CardToken = card.cardToken,
                LastDigits = card.lastDigits,
                CardType = card.cardType,
                IsDefault = card.isDefault,
                ConsumerReference = card.consumerReference,
                ConsumerToken = card.consumerToken,
                TransactionDetails = new TransactionDetails
                {
                    ReceiptId = card.receiptId.ToString(),
                    PaymentReference = card.paymentReference,
                    Amount = card.amount
                }
            }, CancellationToken.Token);

            return JsonConvert.DeserializeObject<ApiUserCreditCard>(json);
        }
    }
}
