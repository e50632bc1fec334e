/*
 * Splits the basket into one checkout model per delivery time and asks the service to verify them
 * all in a single request, returning the parsed multi-order verification. Every model shares the
 * user's email, the delivery address and the basket-wide settings. Each takes its order date from
 * its group key through ParseToApiFormat and sums its own line discounts. A cached entry is
 * removed after the request.
 */
using System ;
using System.Collections.Generic ;
using System.Linq ;
using System.Threading.Tasks ;
using Evvoto.Chupacabra ;
using Evvoto.Chupacabra.Models.Request ;
using Evvoto.Mobile.Core.Interfaces ;
using Evvoto.Mobile.Core.Models ;
using Evvoto.Mobile.Core.Models.Api ;
using DynamicData ;
using Newtonsoft.Json ;
using Splat ;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureBasketVerifyMany : CancellableFeature, IFeatureBasketVerifyMany
    {
        private readonly IChupacabraService _chupacabraService ;
        private readonly IUserService _userService ;
        private readonly ICacheService _cacheService ;
        private readonly IAppConfig _appConfig ;
        private readonly ISiteService _siteService ;
        private readonly IBasketService _basketService ;
        public FeatureBasketVerifyMany (IChupacabraService chupacabraService = null, IUserService userService = null, ICacheService cacheService = null, IAppConfig appConfig = null, ISiteService siteService = null, IBasketService basketService = null )
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService <IChupacabraService >( ) ;
            _userService = userService ?? Locator.Current.GetService <IUserService >( ) ;
            _cacheService = cacheService ?? Locator.Current.GetService <ICacheService >( ) ;
            _appConfig = appConfig ?? Locator.Current.GetService <IAppConfig >( ) ;
            _siteService = siteService ?? Locator.Current.GetService <ISiteService >( ) ;
            _basketService = basketService ?? Locator.Current.GetService <IBasketService >( ) ;
        }
        public async Task <ApiMultipleOrderVerify  > Execute (SourceCache <BasketProduct, string > products )
        {
            // A user missing from the cache is read from the server.
            var user = _cacheService.Get( CacheKeys.UserKey (_userService.UserId ) , ( ApiCurrentUser ) null )
                ?? JsonConvert.DeserializeObject <ApiCurrentUser >(await _chupacabraService.GetCurrentUser (CancellationToken.Token ) ) ;
            // Models are added in the order in which GroupBy first meets each OrderDate among the
            // basket items.
            List <ApiOrderCheckoutPost> ListOfModels = new List <ApiOrderCheckoutPost >( ) ;
            //groupby produces an IGROUPING<TKEY,TVALUE> whereas we need to convert them to list to be added in the ApiOrderChckout version (which has orderLines property as List type)
            var groupbyTime = products.Items.GroupBy (p => p.OrderDate) ;
            //group by takes the products in the basket and outputs them according to the time they should be delivered
            foreach (var selectedtime in groupbyTime )
            {
                // DeliveryAddress must be set, because its addressId is read for every order.
                // Unlike the single verify, the group key is formatted as it is, without
                // ToLocalTime, and every extra carries its own quantity. The discount divisor
                // counts units across the whole basket, not just the group, so a 1.00 promotion on
                // a product with one unit at each of two times gives 0.50 on each order.
                ApiOrderCheckoutPost model = new ApiOrderCheckoutPost
                {
                    email = user.email , addressId = _basketService.DeliveryAddress.addressId, isTest = false , locationId = _userService.LocationId , siteId = _userService.SiteId ,
                    orderDate = ParseToApiFormat (selectedtime.Key.ToString( ) ) , currencyId = 0 , cardId = _userService.CardId ,
                    channelId = _appConfig.ChannelId , orderTypeId = _siteService.DeliveryOption , vatTypeId = _basketService.VatType ,
                    deliveryLocationId = _basketService.DeliveryLocation , deliveryLocationName = _basketService.DeliveryLocationName ?? "" ,
                    specialInstructions = _basketService.SpecialInstructions ?? String.Empty ,
                    orderLines = selectedtime.Select (p => new ApiOrderLines
                        {
                            price = p.ProductPrice , menuProductId = p.MenuProductId , productId = p.ProductId , productGroupId = p.MenuCategoryId ,
                            productGroupDescription = p.MenuCategoryDescription , shortDescription = p.ProductName , qty = 1 ,
                            vat = 0 , vatable = true ,
                            discount = Math.Round ((_basketService.PromotionEnquiries?.FirstOrDefault (promotion => promotion.productId == p.ProductId )?.discountValue ?? 0 ) / products.Items.Count (x => x.ProductId == p.ProductId ) , 2 ) ,
                            orderLineOptions = p.Extras.Select(e => new ApiOrderLineOptions
                            {
                                price = e.Price , productOptionId = e.Id , qty = e.Quantity, vatable = true , vat = 0 , shortDescription = e.Name
                            } ).ToList()
                        } ).ToList( )
                } ;
                // Each order carries its own lines' discounts, a product's promotion discount
                // being split evenly over its units in the basket.
                model.totalDiscounts = model.orderLines.Sum (line => line.discount ) ;
                // An empty basket yields no groups, so an empty list is sent.
                ListOfModels.Add (model ) ;

            }
            // All orders go in one call, using the token that is current at this point.
            var resJson =  await _chupacabraService.OrderVerifyMultiple(ListOfModels, CancellationToken.Token ) ;
            ApiMultipleOrderVerify apiMultipleOrderVerify = JsonConvert.DeserializeObject <ApiMultipleOrderVerify >(resJson ) ;
            // As in the single verify, the entry is removed after the reply arrives and before the
            // result is returned.
            _cacheService.Delete (CacheKeys.LegacyFENDABEXCard ) ;
            return apiMultipleOrderVerify ;
        }
        /// <summary>
        /// This behaves like the single verify helper: the local offset for that date is appended when the
        /// string has no "+", then output in "o" format.
        /// </summary>
        private string ParseToApiFormat (string current)
        {
            TimeSpan utcOffset = TimeZoneInfo.Local.GetUtcOffset (DateTime.Parse (current ) ) ;
            // A +5:45 offset gives 05:45, which the next check turns into +05:45, while -3:30
            // keeps its minus sign.
            string utcString = String.Format ("{0:00}:{1:00}" , utcOffset.Hours , Math.Abs (utcOffset.Minutes ) ) ;
            if (!utcString.Contains ("+" ) && !utcString.Contains ("-" ) )
            {
                utcString = "+" + utcString ;
            }
            // A key string with no + gets the offset appended; one that already has a + is parsed
            // unchanged.
            if (!current.Contains("+"))
            {
                current = current + utcString;
            }
            // The result is local time in round-trip form ending in the local offset, such as
            // T14:30:00.0000000+01:00.
            return DateTime.Parse(current).ToString("o");
        }
     }
}
