/*
 * Loads the user's favourite products from the Chupacabra service and deserializes the JSON reply
 * into a list of ApiFavouriteProduct.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureBasketGetFavourites : CancellableFeature, IFeatureBasketGetFavourites
	{
		readonly IUserService _userService;
		readonly ICacheService _cacheService;
		readonly IChupacabraService _chupacabraService;
		public FeatureBasketGetFavourites(IUserService userService = null, ICacheService cacheService = null,
			IChupacabraService chupacabraService = null)
		{
			_userService = userService ?? Locator.Current.GetService<IUserService>();
			_cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
			_chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
		}
		/// <summary>
		/// Unlike the cost code fetch, there is no guard for an empty reply here; whatever the
		/// deserializer yields for the raw response is returned as is.
		/// </summary>
		public async Task<List<ApiFavouriteProduct>> Execute()
		{
			var result = await _chupacabraService.GetFavouriteProducts(CancellationToken.Token);
			return JsonConvert.DeserializeObject<List<ApiFavouriteProduct>>(result);
		}
	}
}
