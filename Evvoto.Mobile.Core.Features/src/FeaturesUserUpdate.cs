/*
 * Sends an edited current user to the server as JSON, then stores the same JSON in the cache under
 * that user's key.
 */
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.Features
{
	public class FeaturesUserUpdate : CancellableFeature, IFeaturesUserUpdate
	{
		private readonly IChupacabraService _chupacabraService;
		private readonly ICacheService _cacheService;

		public FeaturesUserUpdate(IChupacabraService chupacabraService = null, ICacheService cacheService = null, IUserService userService = null)
		{
			_chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
			_cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
		}
		
		public async Task Execute(ApiCurrentUser updated)
		{
			//We serialize the current user, send it to the server and update the cache
			await _chupacabraService.PutCurrentUser(JsonConvert.SerializeObject(updated), CancellationToken.Token);
			// The cache is written only after the PUT completes, so if that call throws, this line
			// is not reached and the cache keeps whatever it held before.
			_cacheService.Set(CacheKeys.UserKey(updated.userId), JsonConvert.SerializeObject(updated));
		}
	}
}
