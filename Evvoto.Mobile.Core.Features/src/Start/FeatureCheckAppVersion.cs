/*
 * Asks the remote service for the app version string the server requires, passing the base class's
 * cancellation token. The result is returned unchanged, and any failure surfaces when the caller
 * awaits.
 */
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces.Features.Start;
using Splat;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.Features.Start
{
    public class FeatureCheckAppVersion : CancellableFeature, IFeatureCheckAppVersion
    {
        private readonly IChupacabraService _chupacabraService;

        public FeatureCheckAppVersion(IChupacabraService chupacabraService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }

        public async Task<string> GetRequiredVersion()
        {
            return await _chupacabraService.GetAppVersion(CancellationToken.Token);
        }
    }
}
