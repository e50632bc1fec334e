/*
 * Removes a product from the user's favourites on the remote service, identified by its favourited
 * id, and makes the call cancellable through the inherited token.
 */
using System;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureBasketRemoveFavourite : CancellableFeature, IFeatureBasketRemoveFavourite
    {
        private readonly IUserService _userService;
        private readonly ICacheService _cacheService;
        private readonly IChupacabraService _chupacabraService;

        /// <summary>
        /// Any argument left null is taken from Splat's service locator at construction.
        /// </summary>
        public FeatureBasketRemoveFavourite(IUserService userService = null, ICacheService cacheService = null, IChupacabraService chupacabraService = null)
        {
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }

        public async Task Execute(int favouritedProductId)
        {
            // Execute itself changes no local basket or cache, and a failing call surfaces through
            // the returned task.
            await _chupacabraService.RemoveFromFavouriteProducts(favouritedProductId, CancellationToken.Token);
        }
    }
}
