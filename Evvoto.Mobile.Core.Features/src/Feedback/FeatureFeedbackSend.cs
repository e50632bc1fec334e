/*
 * Sends one feedback message with its type id straight to the remote service, with no cache
 * involved, and returns the service's task so the caller sees completion or failure.
 */
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces.Features;
using Splat;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.Features.Feedback
{
    public class FeatureFeedbackSend : CancellableFeature, IFeatureFeedbackSend
    {
        private readonly IChupacabraService _chupacabraService;

        public FeatureFeedbackSend(IChupacabraService chupacabraService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }

        public Task Execute(int typeId, string message)
        { 
            return _chupacabraService.PostFeedback(typeId, message, CancellationToken.Token);
        }
    }
}
