/*
 * Starts a forgot-password request for an email through IChupacabraService and turns the string
 * reply into a bool.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using Splat;
using CancellationTokenFeature = Evvoto.Mobile.Core.CancellationToken;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureUserForgotPassword : CancellableFeature, IFeatureUserForgotPassword
    {
        private readonly IChupacabraService _chupacabraService;

        public FeatureUserForgotPassword(IChupacabraService chupacabraService = null)
        {
            _chupacabraService =
                chupacabraService ??
                Locator.Current.GetService<IChupacabraService>();
        }
		
        /// <summary>
        /// Success means the service returned null or an empty string; any non-empty reply gives
        /// false. CancellationToken here resolves through the enclosing namespace to the same
        /// Evvoto.Mobile.Core.CancellationToken as the alias.
        /// </summary>
        public async Task<bool> Execute(string email) =>
            string.IsNullOrEmpty(await _chupacabraService.ForgotPassword(email, CancellationToken.Token));
    }
}
