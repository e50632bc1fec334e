/*
 * Passes e-voucher card operations to feature objects that are resolved from Splat's locator on
 * each access. GetDefault fetches the card list and picks the card flagged as default. When it
 * finds one, it also stores that card's consumer reference on the user service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class PaymentEvoucherService : IPaymentEvoucherService
    {
        private IFeaturePaymentEvoucherGetCards _getCards => Locator.Current.GetService<IFeaturePaymentEvoucherGetCards>();
        private IFeaturePaymentEvoucherAddCard _add => Locator.Current.GetService<IFeaturePaymentEvoucherAddCard>();
        private IFeaturePaymentEvoucherSetDefaultCard _setDefault => Locator.Current.GetService<IFeaturePaymentEvoucherSetDefaultCard>();
        private IFeaturePaymentEvoucherRemoveCard _remove => Locator.Current.GetService<IFeaturePaymentEvoucherRemoveCard>();

        
        
        public Task<List<ApiUserCreditCard>> GetCards()
        {
            return _getCards.Execute();
        }

        public Task Add(ApiUserCreditCard card)
        {
            return _add.Execute(card);
        }

        public Task SetDefault(ApiUserCreditCard card)
        {
            return _setDefault.Execute(card);
        }

        public Task Remove(ApiUserCreditCard card)
        {
            return _remove.Execute(card);
        }

        /// <summary>
        /// Returns null in two cases: when the card list is null or empty, and when no card is
        /// flagged as default. The user service is only updated when a default card exists.
        /// </summary>
        public async Task<ApiUserCreditCard> GetDefault()
        {
            var cards = await _getCards.Execute();

            if (cards == null || !cards.Any())
            {
                return null;
            }
            
            // When several cards are flagged as default, the first one in list order wins.
            var card = cards.FirstOrDefault(x => x.isDefault);
            
            if(card != null)
            {
                // The user service is looked up here, at the time of the call, not injected.
                Locator.Current.GetService<IUserService>().SetConsumerReference(card.consumerReference);
            }

            return card;
        }
    }
}
