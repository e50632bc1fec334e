/*
 * Converts a saved card between its API model and its view model, copying all eight fields one to
 * one in each direction. Converting a card to the view model and back gives the same field values.
 */
using Evvoto.Mobile.Core.ViewModel.Payments;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.ViewModel
{
    public static class UserCreditCardExtension
    {
        public static UserCardViewModel ToViewModel(this ApiUserCreditCard card)
        {
            return new UserCardViewModel
            {
                CardId = card.cardId,
                CardToken = card.cardToken,
                CardType = card.cardType,
                ConsumerToken = card.consumerToken,
                ConsumerReference = card.consumerReference,
                IsDefault = card.isDefault,
                LastDigits = card.lastDigits,
                UserId = card.userId
            };
        }

        /// <summary>
        /// The reverse of ToViewModel, with no field transformed or checked.
        /// </summary>
        public static ApiUserCreditCard ToCache(this UserCardViewModel card)
        {
            return new ApiUserCreditCard
            {
                cardId = card.CardId,
                cardToken = card.CardToken,
                cardType = card.CardType,
                consumerReference = card.ConsumerReference,
                consumerToken = card.ConsumerToken,
                isDefault = card.IsDefault,
                lastDigits = card.LastDigits,
                userId = card.UserId
            };
        }
    }
}
