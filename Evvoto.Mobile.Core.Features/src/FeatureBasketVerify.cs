/*
 * Builds one checkout model from the whole basket and the chosen time, asks the service to verify
 * it and returns the parsed verification. The user's email comes from the cache or the server, and
 * basket-wide settings and promotion discounts come from the basket service. ParseToApiFormat
 * rewrites the order date into round-trip form with a local offset. The request overload depends
 * on the VAT type, and a cached entry is removed once the server replies.
 */
using System ;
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
    public class FeatureBasketVerify : CancellableFeature, IFeatureBasketVerify
    {
        private readonly IChupacabraService _chupacabraService ;
        private readonly IUserService _userService ;
        private readonly ICacheService _cacheService ;
        private readonly IAppConfig _appConfig ;
        private readonly ISiteService _siteService ;
        private readonly IBasketService _basketService ;
        public FeatureBasketVerify (IChupacabraService chupacabraService = null, IUserService userService = null, ICacheService cacheService = null, IAppConfig appConfig = null, ISiteService siteService = null, IBasketService basketService = null )
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService <IChupacabraService >( ) ;
            _userService = userService ?? Locator.Current.GetService <IUserService >( ) ;
            _cacheService = cacheService ?? Locator.Current.GetService <ICacheService >( ) ;
            _appConfig = appConfig ?? Locator.Current.GetService <IAppConfig >( ) ;
            _siteService = siteService ?? Locator.Current.GetService <ISiteService >( ) ;
            _basketService = basketService ?? Locator.Current.GetService <IBasketService >( ) ;
        }
        public async Task <ApiOrderVerify > Execute (SourceCache <BasketProduct, string > products, DateTime selectedTime )
        {
            // A user missing from the cache is read from the server.
            var user = _cacheService.Get( CacheKeys.UserKey (_userService.UserId ) , ( ApiCurrentUser ) null )
                ?? JsonConvert.DeserializeObject <ApiCurrentUser >(await _chupacabraService.GetCurrentUser (CancellationToken.Token ) ) ;
            // The total discount is the sum of every promotion's discountValue, rounded to two
            // places, so 0.333 and 0.5 give 0.83; with no enquiries it stays 0.
            var discounts = 0m ;
            if (_basketService.PromotionEnquiries != null )
            {
                discounts = Math.Round (_basketService.PromotionEnquiries.Sum (x => x.discountValue ) , 2 ) ;
            }
            // Each basket item becomes a line of quantity 1. Its discount is the first promotion
            // for its product divided by the number of basket items sharing that ProductId,
            // rounded to two places, so a 1.00 promotion over three units gives 0.33 per line. The
            // line discounts therefore need not add up to totalDiscounts. selectedTime is turned
            // into local time before it is formatted.
            ApiOrderCheckoutPost model = new ApiOrderCheckoutPost
            {
                email = user.email , isTest = false , locationId = _userService.LocationId , siteId = _userService.SiteId ,
                orderDate = ParseToApiFormat (selectedTime.ToLocalTime( ).ToString( ) ) , currencyId = 0 , cardId = _userService.CardId ,
                channelId = _appConfig.ChannelId , totalDiscounts = discounts , orderTypeId = _siteService.DeliveryOption , vatTypeId = _basketService.VatType ,
                deliveryLocationId = _basketService.DeliveryLocation , deliveryLocationName = _basketService.DeliveryLocationName ?? "" ,
                specialInstructions = _basketService.SpecialInstructions ?? String.Empty , orderLines = products.Items.Select (p => new ApiOrderLines
                    {
                        price = p.ProductPrice , menuProductId = p.MenuProductId , productId = p.ProductId , productGroupId = p.MenuCategoryId ,
                        productGroupDescription = p.MenuCategoryDescription , shortDescription = p.ProductName , qty = 1 ,
                        vat = 0 , vatable = true ,
                        discount = Math.Round ((_basketService.PromotionEnquiries?.FirstOrDefault (promotion => promotion.productId == p.ProductId )?.discountValue ?? 0 ) / products.Items.Count (x => x.ProductId == p.ProductId ) , 2 ) ,
                        orderLineOptions = p.Extras.Select(e =>
                            {
                                // An extra marked multiple carries its own quantity; any other
                                // extra is sent as a single unit.
                                if(e.IsMultiple)
                                {
                                    return new ApiOrderLineOptions {
                                            price = e.Price , productOptionId = e.Id , qty = e.Quantity, vatable = true , vat = 0 , shortDescription = e.Name
                                    } ;
                                }
                                return new ApiOrderLineOptions {
                                    price = e.Price , productOptionId = e.Id , qty = 1 , vatable = true , vat = 0 , shortDescription = e.Name
                                } ;
                            } ).ToList()
                    } ).ToList( )
            } ;
            string resJson = "" ;
            // A VAT type of 0 uses the overload without one; any other value is also passed to the
            // service.
            if (_basketService.VatType == 0)
            {
                resJson = await _chupacabraService.OrderVerify (model , CancellationToken.Token ) ;
            } else
            {
                resJson = await _chupacabraService.OrderVerify (model , _basketService.VatType , CancellationToken.Token ) ;
            }
            // The entry is removed after the request returns and before the reply is parsed, so it
            // is gone even if parsing then fails.
            _cacheService.Delete (CacheKeys.LegacyFENDABEXCard ) ;
            return JsonConvert.DeserializeObject <ApiOrderVerify >(resJson ) ;
        }
        /// <summary>
        /// This appends the local UTC offset to a time string that has no "+" and then
        /// re-emits it in round-trip "o" format. The selected time, in UTC, is turned into local
        /// time before it comes here.
        /// </summary>
        private string ParseToApiFormat (string current)
        {
            // The offset is the one in effect at the given local time, daylight saving included.
            TimeSpan utcOffset = TimeZoneInfo.Local.GetUtcOffset (DateTime.Parse (current ) ) ;
            // Hours carries the sign, but Minutes is taken as an absolute value. So +1:00 gives
            // 01:00, -5:30 gives -05:30 and a zero offset gives 00:00.
            string utcString = String.Format ("{0:00}:{1:00}" , utcOffset.Hours , Math.Abs (utcOffset.Minutes ) ) ;
            // Only non-negative offsets lack a sign, so 01:00 becomes +01:00 and 00:00 becomes
            // +00:00.
            if (!utcString.Contains ("+" ) && !utcString.Contains ("-" ) )
            {
                utcString = "+" + utcString ;
            }
            // A string that already holds a + is left as it is. Otherwise the offset is appended
            // directly after the seconds, as in 14:30:00+01:00.
            if (!current.Contains("+"))
            {
                current = current + utcString;
            }
            // Parsing a string that has an offset yields local time, and the o format writes it
            // with seven fractional digits and the local offset.
            return DateTime.Parse(current).ToString("o");
        }
    }
}
