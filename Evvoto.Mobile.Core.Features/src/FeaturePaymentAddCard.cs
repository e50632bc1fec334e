/*
 * Follows the same add flow as the direct-payment add feature, but takes no app config. The card
 * is posted to the backend, and the reply is appended to the per-user cached list, which is saved
 * as JSON. A card that ends up as the only one and is not flagged default is passed to the
 * set-default feature. That feature rewrites the same cache entry afterwards.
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
    public class FeaturePaymentAddCard : CancellableFeature, IFeaturePaymentAddCard
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeaturePaymentAddCard(ICacheService cacheService = null, IUserService userService = null, IChupacabraService chupacabraService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }

        public async Task Execute(ApiUserCreditCard card)
        {
            // From here on the server's version of the card is used, not the one passed in.
            card = await Post(card);

            // Null from the cache becomes an empty list so that adding still works on first use.
            var cards = _cacheService.Get<List<ApiUserCreditCard>>(CacheKeys.UserCreditCards(_userService.UserId), null) ?? new List<ApiUserCreditCard>();
            cards.Add(card);

            _cacheService.Set(CacheKeys.UserCreditCards(_userService.UserId), JsonConvert.SerializeObject(cards));

            // The list holds exactly one card only when the cache had none before this add.
            if (cards.Count == 1)
            {
                // The set-default feature re-reads the cache, so it sees the list written just
                // above.
                if (!cards.Any(x => x.isDefault)) await Locator.Current.GetService<IFeaturePaymentSetDefaultCard>().Execute(card);
            }
        }

        /// <summary>
        /// Maps the card to the request, with receipt id, payment reference and amount as
        /// transaction details, and sends it under the feature's cancellation token.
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
