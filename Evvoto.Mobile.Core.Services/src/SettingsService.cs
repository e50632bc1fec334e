/*
 * Persists the user id, the onboarding flag and the order-terms flag in Xamarin.Essentials
 * Preferences, and mirrors them in reactive properties. The constructor loads the stored values,
 * using -1 and false as defaults. Each setter method writes the value to Preferences and then
 * reads it back into the property.
 */
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.Services
{
    public class SettingsService : ReactiveObject, ISettingsService
    {
        /// <summary>
        /// The public setters change only the in-memory value. A value persists only when it goes
        /// through the Set methods.
        /// </summary>
        [Reactive] public int UserId { get; set; }
        [Reactive] public bool OnBoardingDone { get; set; }
        [Reactive] public bool OrderTermsAgreed { get; set; }
        
        public SettingsService()
        {
            UserId = Preferences.Get("UserId", -1);
            OnBoardingDone = Preferences.Get("OnBoardingDone", false);
            OrderTermsAgreed = Preferences.Get("OrderTermsAgreed", false);
        }

        public void SetUserId(int id)
        {
            Preferences.Set("UserId",id);
            // Reading the value back after writing it means the property always shows what is
            // actually stored.
            UserId = Preferences.Get("UserId", -1);
        }
        
        public void SetOnBoardingDone(bool done)
        {
            Preferences.Set("OnBoardingDone",done);
            OnBoardingDone = Preferences.Get("OnBoardingDone", false);
        }
        
        public void SetOrderTermsAgreed(bool done)
        {
            Preferences.Set("OrderTermsAgreed",done);
            OrderTermsAgreed = Preferences.Get("OrderTermsAgreed", false);
        }


        /// <summary>
        /// Resets only the user id to -1. The onboarding and order-terms flags keep their stored
        /// values.
        /// </summary>
        public void Logout()
        {
            Preferences.Set("UserId",-1);
            UserId = Preferences.Get("UserId", -1);
        }
    }
}
