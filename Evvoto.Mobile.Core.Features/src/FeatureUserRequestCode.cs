/*
 * Requests a code for the current card: reads the card id from IUserService, passes it to
 * GetCardRequestCode, and deserializes the JSON reply into ApiCardRequestCode.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using CancellationTokenFeature = Evvoto.Mobile.Core.CancellationToken;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureUserRequestCode : CancellableFeature, IFeatureUserRequestCode
	{
		private readonly IChupacabraService _chupacabraService;
		private readonly IUserService _userService;

        public FeatureUserRequestCode(
			IChupacabraService chupacabraService = null,
			IUserService userService = null)
        {
            _chupacabraService =
                chupacabraService ??
                Locator.Current.GetService<IChupacabraService>();
			_userService =
				userService ??
				Locator.Current.GetService<IUserService>();
		}
		
        /// <summary>
        /// CardId is read each time Execute runs, not at construction, so the request always uses
        /// the card the user service holds at call time. The reply is returned as parsed, without
        /// caching.
        /// </summary>
        public async Task<ApiCardRequestCode> Execute() =>
			JsonConvert.DeserializeObject<ApiCardRequestCode>(
                await _chupacabraService.GetCardRequestCode(_userService.CardId, CancellationTokenFeature.Token));
	}
}
