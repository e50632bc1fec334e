/*
 * Manages biometric sign-in. Init resolves the fingerprint service and reads whether biometrics is
 * available and enabled, plus the stored credentials, from Preferences and SecureStorage.
 * Configure and UpdatePassword write those values, and Login starts authentication and relays its
 * result through Authenticated. Init must run before Login or CancelAuthentication, since
 * _fingerprint is assigned only there.
 */
using System;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Splat;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.Services
{
    public class UserBiometric: IUserBiometric
    {
        public event EventHandler<bool> Authenticated; 
        
        public bool CanUseBiometric { get; private set; }
        public bool IsUsingBiometric { get; private set; }
        
        public string SecureUserName { get; private set; }
        public string SecurePassword { get; private set; }

        private IFingerprint _fingerprint;

        public async Task<IUserBiometric> Init()
        {
            _fingerprint = Splat.Locator.Current.GetService<IFingerprint>();

            if (_fingerprint == null)
            {
                throw new Exception("Biometrics is not registered");
            }
            
            
            CanUseBiometric = await _fingerprint.IsAvailableAsync(true);
            IsUsingBiometric = Preferences.Get(Constants.UserBiometricEnabled, false);
            
            //we only need the values if biometric is enabled
            if (CanUseBiometric && IsUsingBiometric)
            {
                // When either check is false, both credential properties stay null.
                SecureUserName = await SecureStorage.GetAsync(Constants.SecureUserName);
                SecurePassword = await SecureStorage.GetAsync(Constants.SecurePassword);
            }

            return this;
        }

        /// <summary>
        /// Writes the flag and both credentials, returning false after reporting any exception. The
        /// flag can already be saved when a later SecureStorage write fails. This instance's
        /// properties keep their values until Init runs again.
        /// </summary>
        public async Task<bool> Configure(bool isUsingBiometrics, string userName, string password)
        {
            try
            {
                Preferences.Set(Constants.UserBiometricEnabled, isUsingBiometrics);
                await SecureStorage.SetAsync(Constants.SecureUserName, userName);
                await SecureStorage.SetAsync(Constants.SecurePassword, password);
                return true;
            }
            catch (Exception e)
            {
                Splat.Locator.Current.GetService<IAppCenterService>().GenerateReport(e);
                return false;
            }
        }
        
        public async Task<bool> UpdatePassword(string password)
        {
            try
            {
             
                await SecureStorage.SetAsync(Constants.SecurePassword, password);
                return true;
            }
            catch (Exception e)
            {
                Splat.Locator.Current.GetService<IAppCenterService>().GenerateReport(e);
                return false;
            }
        }

        public void CancelAuthentication()
        {
            _fingerprint.CancelAuthentication();
        }
        
        public void Login()
        {
            // Removing before adding keeps a single subscription however often Login is called, so
            // Authenticated fires once per result.
            _fingerprint.Authenticated -= FingerprintOnAuthenticated;
            _fingerprint.Authenticated += FingerprintOnAuthenticated;
            // The task is not awaited; the outcome arrives only through the Authenticated event.
            _fingerprint.AuthenticateAsync();
        }

        private void FingerprintOnAuthenticated(object sender, bool e)
        {
            OnAuthenticated(e);
        }
        
        protected virtual void OnAuthenticated(bool e)
        {
            Authenticated?.Invoke(this, e);
        }
    }
}
