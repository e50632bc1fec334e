/*
 * Marks a product, together with its chosen options, as a favourite on the server and returns the
 * favourite that the server sends back. The request is built locally and posted through the
 * Chupacabra service, using the token from the CancellableFeature base.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureBasketAddFavourite : CancellableFeature, IFeatureBasketAddFavourite
	{
		readonly IUserService _userService;
		readonly ICacheService _cacheService;
		readonly IChupacabraService _chupacabraService;
		public FeatureBasketAddFavourite(IUserService userService = null, ICacheService cacheService = null,
			IChupacabraService chupacabraService = null)
		{
			_userService = userService ?? Locator.Current.GetService<IUserService>();
			_cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
			_chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
		}
		/// <summary>
		/// The returned favourite comes from the server's JSON reply, not from the values passed in
		/// here.
		/// </summary>
		public async Task<ApiFavouriteProduct> Execute(int productId, List<int> productOptionIds)
		{
			var p = new ApiAddFavouriteProduct
			{
				productId = productId,
				UserFavouriteProductOptions = new List<ApiAddFavouriteProductOption>()
			};

			// Each option id becomes one option entry in the request, in the order given; an empty
			// list sends a favourite with no options.
			foreach (var productOptionId in productOptionIds)
			{
				p.UserFavouriteProductOptions.Add(new ApiAddFavouriteProductOption { productOptionId = productOptionId });
			}

			var result = await _chupacabraService.AddToFavouriteProducts(p, CancellationToken.Token);

			// The raw reply is deserialized directly, with no check for an empty response.
			return JsonConvert.DeserializeObject<ApiFavouriteProduct>(result);
		}
	}
}
