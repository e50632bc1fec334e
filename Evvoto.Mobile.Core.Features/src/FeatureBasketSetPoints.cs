/*
 * Asks the service for the loyalty points a basket would earn, without placing an order. It sends
 * the basket total, extras included, with one product entry for each distinct basket item.
 */
using System ;
using System.Linq ;
using System.Threading.Tasks ;
using Evvoto.Chupacabra ;
using Evvoto.Chupacabra.Models.Request ;
using Evvoto.Mobile.Core.Interfaces ;
using DynamicData ;
using Newtonsoft.Json ;
using Splat ;

namespace Evvoto.Mobile.Core.Features
{
        public class FeatureBasketSetPoints : CancellableFeature, IFeatureBasketSetPoints
        {
            private readonly IUserService _userService ;
            private readonly IAppConfig _appConfig ;
            private readonly IChupacabraService _chupacabraService ;
            public FeatureBasketSetPoints (IUserService userService = null, IAppConfig appConfig = null, IChupacabraService chupacabraService = null )
            {
                _userService = userService ?? Locator.Current.GetService <IUserService >( ) ;
                _appConfig = appConfig ?? Locator.Current.GetService <IAppConfig >( ) ;
                _chupacabraService = chupacabraService ?? Locator.Current.GetService <IChupacabraService >( ) ;
            }
            public async Task Execute (SourceCache <Models.BasketProduct, string > products )
            {
                // Adds every item's price to the price of every extra on every item. Items at 3.00
                // and 2.50, where the first has one 0.50 extra, give 6.00; an empty basket gives
                // 0.
                var totalPayment = products.Items.Select (x => x.ProductPrice ).Sum( ) +
                                   products.Items.Select (x => x.Extras.Select (e => e.Price ).Sum( ) ).Sum( ) ;
           
                // Total and CardAmount both carry the full sum. Each product entry has quantity 1
                // and is priced at its own price, so repeated items appear in the list only as far
                // as Distinct treats them as different.
                GetPromotionTransactionPost points = new GetPromotionTransactionPost
                {
                    CardId = _userService.CardId , ChannelId = _appConfig.ChannelId , SiteId = _userService.SiteId ,
                    Total = totalPayment , CardAmount = totalPayment , CalculatePointsOnly = true ,
                    Products = products.Items.Distinct( ).Select (p => new GetPromotionProduct
                        {
                            ProductId = p.ProductId , ProductGroupId = p.GroupId , Price = p.ProductPrice , Quantity = 1 , Total = p.ProductPrice
                        } ).ToList( )
                } ;
                await _chupacabraService.SetPointsEnquiry (points , CancellationToken.Token ) ;
            }
        }
}
