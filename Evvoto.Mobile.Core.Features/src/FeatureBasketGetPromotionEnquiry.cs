/*
 * Builds a promotion enquiry from the current user, channel, site delivery option, VAT type and
 * basket contents. It posts the enquiry through the Chupacabra service and turns the JSON reply
 * into a list of ApiPromotionEnquiry. The constructor only stores the dependencies. Every value is
 * read from them when Execute runs, so the request reflects the basket at that moment. Execute can
 * be cancelled through the token the CancellableFeature base provides.
 */
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Features
{
    /// <summary>
    /// Asks the server which promotions apply to the current basket and returns them, one entry per
    /// promotion.
    /// </summary>
    public class FeatureBasketGetPromotionEnquiry : CancellableFeature, IFeatureBasketGetPromotionEnquiry
    {
        /// <summary>
        /// Execute reads these services' properties on each call rather than copying them at
        /// construction.
        /// </summary>
        private readonly IChupacabraService _chupacabraService;
        private readonly IAppConfig _appConfig;
        private readonly IBasketService _basketService;
        private readonly IUserService _userService;
        private readonly ISiteService _siteService;

        public FeatureBasketGetPromotionEnquiry(
            IChupacabraService chupacabraService = null,
            IAppConfig appConfig = null,
            IBasketService basketService = null,
            IUserService userService = null,
            ISiteService siteService = null)
        {
            // Each dependency falls back to the Splat locator when not passed in, so tests can
            // inject their own.
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();
        }

        public async Task<List<ApiPromotionEnquiry>> Execute()
        {
            // Grouping basket items by ProductId sends each product once. The first item of a
            // group supplies ProductGroupId and Price, Quantity counts the items with that id, and
            // Total sums their prices. For three items of one product at 2.50 each, this gives
            // Quantity 3 and Total 7.50. An empty basket sends an empty Products list.
            var m = new GetPromotionEnquiryPost
            {
                CardId = _userService.CardId,
                ChannelId = _appConfig.ChannelId,
                SiteId = _userService.SiteId,
                OrderTypeId = _siteService.DeliveryOption,
                VatTypeId = _basketService.VatType,
                Products = _basketService.Products.Items.GroupBy(p => p.ProductId).Select(p => p.FirstOrDefault()).Select(p => new GetPromotionProduct
                {
                    ProductId = p.ProductId,
                    ProductGroupId = p.GroupId,
                    Price = p.ProductPrice,
                    Quantity = _basketService.Products.Items.Count(x => x.ProductId == p.ProductId),
                    Total = _basketService.Products.Items.Where(x => x.ProductId == p.ProductId).Sum(product => product.ProductPrice)
                }).ToList()
            };

            // Passing the base class's cancellation token lets the request be cancelled along with
            // the feature.
            var result = await _chupacabraService.GetPromotionEnquiry(m, CancellationToken.Token);
            // A null or empty response yields an empty list instead of a deserialisation call.
            if (string.IsNullOrEmpty(result))
            {
                return new List<ApiPromotionEnquiry>();
            }

            // Malformed JSON makes JsonConvert throw, and the exception reaches the caller.
            return JsonConvert.DeserializeObject<List<ApiPromotionEnquiry>>(result);
        }
    }
}
