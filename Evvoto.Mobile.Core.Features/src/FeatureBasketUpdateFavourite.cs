/*
 * Replaces the chosen options of a product the user already has as a favourite. It builds an
 * options model, fetches the favourites list to find that favourite's id, then sends the update
 * and returns the server's reply as a favourite product.
 */
using System.Collections.Generic ;
using System.Threading.Tasks ;
using Evvoto.Chupacabra ;
using Evvoto.Chupacabra.Models.Request ;
using Evvoto.Mobile.Core.Interfaces ;
using Evvoto.Mobile.Core.Models.Api ;
using Newtonsoft.Json ;
using Splat ;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureBasketUpdateFavourite : CancellableFeature, IFeatureBasketUpdateFavourite
    {
        private readonly IUserService _userService ;
        private readonly ICacheService _cacheService ;
        private readonly IChupacabraService _chupacabraService ;
        public FeatureBasketUpdateFavourite (IUserService userService = null, ICacheService cacheService = null, IChupacabraService chupacabraService = null )
        {
            _userService = userService ?? Locator.Current.GetService <IUserService >( ) ;
            _cacheService = cacheService ?? Locator.Current.GetService <ICacheService >( ) ;
            _chupacabraService = chupacabraService ?? Locator.Current.GetService <IChupacabraService >( ) ;
        }
        public async Task <ApiFavouriteProduct > Execute (int productId, List <int > productOptionIds )
        {
            ApiAddFavouriteProduct model = new ApiAddFavouriteProduct
            {
                productId = productId , UserFavouriteProductOptions = new List < ApiAddFavouriteProductOption >( )
            } ;
            // Adds one option entry for each id, in the given order. An empty list sends the
            // favourite with no options, and a duplicate id is sent twice.
            foreach (int id in productOptionIds )
            {
                ApiAddFavouriteProductOption option = new ApiAddFavouriteProductOption {
                productOptionId = id
                } ;
                model.UserFavouriteProductOptions.Add (option ) ;
            }
            // The product must already be a favourite: its favourite id is read from the user's
            // favourites on the server, and the update is sent to that favourite.
            var favourites = JsonConvert.DeserializeObject <List <ApiFavouriteProduct > >(await _chupacabraService.GetFavouriteProducts (CancellationToken.Token ) ) ;
            // Find takes the first favourite whose productId matches, so if one product has
            // several favourites, only the first is updated.
            int favouriteId = favourites.Find (x => x.productId == productId ).userFavouriteProductId ;
            // Each request reads the token when it is made, so a connection loss between the fetch
            // and the update cancels the update.
            return JsonConvert.DeserializeObject <ApiFavouriteProduct >(await _chupacabraService.UpdateFavouriteProducts (favouriteId , model , CancellationToken.Token ) ) ;
        }
    }
}
