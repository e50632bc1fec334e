/*
 * Fetches the home reward JSON, reads its value field and returns it as an integer.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;

using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;

using Newtonsoft.Json;

using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureOfferGetHomeOffer : CancellableFeature, IFeatureOfferGetHomeOffer
    {
        private readonly IChupacabraService _chupacabraService;

        public FeatureOfferGetHomeOffer(IChupacabraService chupacabraService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }

        public async Task<int> Execute()
        {
            // The TryParse result is ignored, so a missing or non-numeric value leaves value at 0,
            // and 0 is what Execute returns.
            int.TryParse(JsonConvert.DeserializeObject<ApiHomeOffer>(await _chupacabraService.GetHomeReward(CancellationToken.Token)).value, out var value);

            return value;
        }
    }
}
