/*
 * Asks the server how many loyalty points the current basket would earn. It sums the product
 * prices and extras into a total, and builds a promotion transaction request with the user's card,
 * site and the app's channel. The request sets CalculatePointsOnly to true and is sent as a points
 * enquiry through the Chupacabra service. The method returns pointsEarned from the reply.
 */
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using DynamicData;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureBasketGetPoints : CancellableFeature, IFeatureBasketGetPoints
    {
        readonly IUserService _userService;
        readonly IAppConfig _appConfig;
        readonly IChupacabraService _chupacabraService;
        public FeatureBasketGetPoints(IUserService userService = null, IAppConfig appConfig = null,
            IChupacabraService chupacabraService = null)
        {
            _userService = userService ?? Locator.Current.GetService<IUserService>();
			_appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }
        public async Task<int> Execute(SourceCache<BasketProduct, string> products)
        {
            // The total is each product price plus the prices of its extras. For example, products
            // at 2.50 and 3.00, where one has an extra at 0.50, give 6.00.
            var productsTotals = products.Items.Select(x => x.ProductPrice).Sum();
            var extrasTotals = products.Items.Select(x => x.Extras.Sum(e => e.Price)).Sum();
            var total = productsTotals + extrasTotals;
            var request = new GetPromotionTransactionPost
            {
                CardId = _userService.CardId,
                ChannelId = _appConfig.ChannelId,
                SiteId = _userService.SiteId,
                Total = total,
                CardAmount = total,
                CalculatePointsOnly = true,
                Products = products.Items.Distinct().Select(p => new GetPromotionProduct
                {
                    ProductId = p.ProductId,
                    ProductGroupId = p.GroupId,
                    Price = p.ProductPrice,
                    Quantity = 1,
                    Total = p.ProductPrice
                }).ToList()
            };
			var result = await _chupacabraService.GetPointsEnquiry(request, CancellationToken.Token);
			// Only pointsEarned is read from the reply; any other fields in the enquiry result are
			// ignored.
			return JsonConvert.DeserializeObject<Models.Api.ApiPointsEnquiry>(result).pointsEarned;
        }
    }
}
