/*
 * Changes a password by passing the old and new values to IChupacabraService.ChangePassword with
 * the shared cancellation token, and returns the service's bool result unchanged.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using Splat;
using CancellationTokenFeature = Evvoto.Mobile.Core.CancellationToken;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureUserChangePassword : CancellableFeature, IFeatureUserChangePassword
    {
        private readonly IChupacabraService _chupacabraService;

        public FeatureUserChangePassword(IChupacabraService chupacabraService = null)
        {
            // A null argument falls back to the Splat locator, so tests can pass a fake while the
            // app uses the registered service.
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }

        public Task<bool> Execute(string oldPassword, string newPassword) =>
            _chupacabraService.ChangePassword(oldPassword, newPassword, CancellationTokenFeature.Token);
    }
}
