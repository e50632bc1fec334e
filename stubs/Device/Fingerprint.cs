// Stand-in for the phone's fingerprint sensor (the platform project registers one on a real phone): this
// phone has none, so biometric login is never offered.
using System;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;

namespace StandInDevice
{
    public class Fingerprint : IFingerprint
    {
        public event EventHandler<bool> Authenticated;

        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication) => Task.FromResult(false);

        public Task AuthenticateAsync()
        {
            Authenticated?.Invoke(this, false);
            return Task.CompletedTask;
        }

        public void CancelAuthentication()
        {
        }
    }
}
