/*
 * Fetches the cost centre codes from the Chupacabra service and turns the JSON reply into a list
 * of ApiCostCentreCode. The call is cancelled through the token that the CancellableFeature base
 * supplies.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Features;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Services.User
{
	public class FeatureUserGetCostCodes : CancellableFeature, IFeatureUserGetCostCodes
	{
		readonly IChupacabraService _chupacabraService;
		readonly ICacheService _cacheService;
		readonly IUserService _userService;
		/// <summary>
		/// Each dependency that is not passed in is resolved from the Splat locator, so tests can
		/// inject fakes while app code uses the registered services.
		/// </summary>
		public FeatureUserGetCostCodes(IChupacabraService chupacabraService = null, ICacheService cacheService = null,
			IUserService userService = null)
		{
			_chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
			_cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
			_userService = userService ?? Locator.Current.GetService<IUserService>();
		}

		public async Task<List<ApiCostCentreCode>> Execute()
		{
			var result = await _chupacabraService.GetCostCentreCodes(CancellationToken.Token);
			// A null, empty or whitespace-only reply gives an empty list instead of a null result,
			// so callers can enumerate the result without checking for null.
			if (string.IsNullOrWhiteSpace(result))
			{
				return new List<ApiCostCentreCode>();
			}

			return JsonConvert.DeserializeObject<List<ApiCostCentreCode>>(result);
		}
	}
}
