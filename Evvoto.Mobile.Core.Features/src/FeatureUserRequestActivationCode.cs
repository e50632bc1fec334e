/*
 * Requests an activation code for an email and reads the reply as a list of ChupacabraError
 * entries to decide whether the request was accepted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using CancellationTokenFeature = Evvoto.Mobile.Core.CancellationToken;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureUserRequestActivationCode : CancellableFeature, IFeatureUserRequestActivationCode
	{
        private readonly IChupacabraService _chupacabraService;

        public FeatureUserRequestActivationCode(IChupacabraService chupacabraService = null)
        {
            _chupacabraService =
                chupacabraService ??
                Locator.Current.GetService<IChupacabraService>();
        }
		
		public async Task<bool> Execute(string email)
        {
            var responseString = await _chupacabraService.ActivationCode(email, CancellationTokenFeature.Token);
            // The reply is parsed as a list of error entries even when the request is accepted,
            // because the success signal arrives as a code inside that list.
            var final = JsonConvert.DeserializeObject<List<ChupacabraError>>(responseString);
            if (final == null || !final.Any())
                return false;
            // Only the first entry counts: the result is true when its Code equals
            // USER_ACTIVATION_CODE_REQUESTED exactly, compared case-sensitively, and any other
            // first code gives false.
            return final.FirstOrDefault().Code.Equals("USER_ACTIVATION_CODE_REQUESTED") ? true : false;
        }
	}
}
