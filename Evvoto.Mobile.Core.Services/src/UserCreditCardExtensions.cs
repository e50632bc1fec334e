/*
 * Maps payment cards in both directions between the API model ApiUserCreditCard and the
 * UserCreditCard model by copying each field.
 */
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Services
{
    public static class UserCreditCardExtensions
    {

        /// <summary>
        /// IsDeleted is always set to false, because the API model has no matching field.
        /// </summary>
        public static UserCreditCard ToDatabase(this ApiUserCreditCard card)
        {
            return new UserCreditCard
            {
                CardId = card.cardId,
                UserId = card.userId,
                CardToken = card.cardToken,
                LastDigits = card.lastDigits,
                CardType = card.cardType,
                IsDefault = card.isDefault,
                ConsumerReference = card.consumerReference,
                ConsumerToken = card.consumerToken,                                                
                IsDeleted = false,
                CreatedAt = card.createdAt,
                UpdatedAt = card.updatedAt
            };
        }
        
        /// <summary>
        /// IsDeleted is not carried back, so a card marked deleted converts into an ordinary API
        /// card.
        /// </summary>
        public static ApiUserCreditCard ToCache(this UserCreditCard card)
        {
            return new ApiUserCreditCard
            {
                cardId = card.CardId,
                userId = card.UserId,
                cardToken = card.CardToken,
                lastDigits = card.LastDigits,
                cardType = card.CardType,
                isDefault = card.IsDefault,
                consumerReference = card.ConsumerReference,
                consumerToken = card.ConsumerToken,
                createdAt = card.CreatedAt,
                updatedAt = card.UpdatedAt
            };
        }
    }
}
