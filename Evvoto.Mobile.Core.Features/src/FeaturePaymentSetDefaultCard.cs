/*
 * Makes a card the user's default. It posts the choice to the server through the Chupacabra
 * service, then flags the matching card in the cached UserCreditCards list and writes the list
 * back as JSON. The list is read before the post but changed only after the post completes, so a
 * failed post leaves the cache unchanged.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeaturePaymentSetDefaultCard : CancellableFeature, IFeaturePaymentSetDefaultCard
    {
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;
        private readonly IChupacabraService _chupacabraService;

        public FeaturePaymentSetDefaultCard(ICacheService cacheService = null, IUserService userService = null, IChupacabraService chupacabraService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }

        public async Task Execute(ApiUserCreditCard card)
        {
            var userCards = _cacheService.Get<System.Collections.Generic.List<ApiUserCreditCard>>(CacheKeys.UserCreditCards(_userService.UserId), null);
            await _chupacabraService.PostUserCreditCardAsDefault(card.cardId, CancellationToken.Token);
            foreach (var creditCard in userCards)
            {
                // Cards are matched here by cardToken, while the server call above uses cardId.
                creditCard.isDefault = creditCard.cardToken.Equals(card.cardToken);
            }

            _cacheService.Set(CacheKeys.UserCreditCards(_userService.UserId), JsonConvert.SerializeObject(userCards));
        }
    }
}
