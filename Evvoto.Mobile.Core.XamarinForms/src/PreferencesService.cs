using Evvoto.Mobile.Core.Interfaces;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.XamarinForms
{
    /// <summary>
    /// Typed settings kept by Xamarin.Essentials Preferences.
    /// </summary>
    public class PreferencesService : IPreferencesService
    {
        public string Get(string key, string defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public bool Get(string key, bool defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public int Get(string key, int defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public void Set(string key, string value)
        {
            Preferences.Set(key, value);
        }

        public void Set(string key, bool value)
        {
            Preferences.Set(key, value);
        }

        public void Set(string key, int value)
        {
            Preferences.Set(key, value);
        }
    }
}
