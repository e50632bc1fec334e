/*
 * Returns the current user's orders through the cache service's GetOrFetchLatest, keyed by user
 * id, with the Chupacabra service as the fetch source.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureOrderGetMyOrders : CancellableFeature, IFeatureOrderGetMyOrders
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureOrderGetMyOrders(
            IChupacabraService chupacabraService = null, 
            ICacheService cacheService = null, 
            IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService      = cacheService      ?? Locator.Current.GetService<ICacheService>();
            _userService       = userService       ?? Locator.Current.GetService<IUserService>();
        }

		/// <summary>
		/// The orders request itself takes no user id. Only the cache key carries UserId, which is
		/// read each time Execute runs.
		/// </summary>
		public Task<List<ApiOrder>> Execute() => _cacheService.GetOrFetchLatest<List<ApiOrder>>(CacheKeys.UserOrders(_userService.UserId), () => _chupacabraService.GetMyOrders(CancellationToken.Token));
	}
}
