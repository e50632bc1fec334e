/*
 * Sends a card top-up payment result to the server and clears the user's cached card data. Execute
 * builds an ApiLoyaltyCardPayment from the payment result, the app's channel id and the user id,
 * then posts it with the user's card id through the Chupacabra service. Only after that post
 * completes does it delete the UserCards cache entry, so if the post throws, the entry is kept.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;
using ApiLoyaltyCardPayment = Evvoto.Chupacabra.Models.Request.ApiLoyaltyCardPayment;
using ApiPayment = Evvoto.Chupacabra.Models.Request.ApiPayment;

namespace Evvoto.Mobile.Core.Features
{
     public class FeatureTopUp :CancellableFeature, IFeatureTopUp
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly IUserService _userService;
        private readonly IAppConfig _appConfig;
        private readonly ICacheService _cacheService;

        /// <summary>
        /// Null arguments fall back to Splat's Locator.Current.
        /// </summary>
        public FeatureTopUp(IChupacabraService chupacabraService = null, IUserService userService = null, IAppConfig appConfig = null, 
            ICacheService cacheService = null)
        {
            _chupacabraService = chupacabraService ?? Splat.Locator.Current.GetService<IChupacabraService>();
            _userService = userService ?? Splat.Locator.Current.GetService<IUserService>();
            _appConfig = appConfig ?? Splat.Locator.Current.GetService<IAppConfig>();
            _cacheService = cacheService ?? Splat.Locator.Current.GetService<ICacheService>();
        }

        public async Task Execute(ApiOrderPayResult payment)
        {
            // amount is cast to float for the request. The nested payment fixes merchantId to
            // "judo" and both reason and result to "success", and takes paymentReference and
            // transactionId from the result.
            var form = new ApiLoyaltyCardPayment
            {
                amount = (float)payment.amount,
                channelId = _appConfig.ChannelId,
                userId = _userService.UserId,
                payment = new ApiPayment
                {
                    merchantId = "judo",
                    paymentId = payment.paymentReference,
                    reason = "success",
                    result = "success",
                    transactionId = payment.transactionId,
                }
            };
            var json = JsonConvert.SerializeObject(form);
            await _chupacabraService.PostAddBalance(form, _userService.CardId, CancellationToken.Token);
            _cacheService.Delete(CacheKeys.UserCards(_userService.UserId));
        }
    }
}
