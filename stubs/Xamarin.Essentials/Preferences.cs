// Stand-in for Xamarin.Essentials.Preferences (not usable here): only the overloads RENBEMEX calls.
// Values live in preferences.json in FileSystem.AppDataDirectory as JSON strings, numbers and booleans.
using System;
using System.Text.Json.Nodes;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly JsonFileStore Store = new JsonFileStore("preferences.json", false);

        public static string Get(string key, string defaultValue)
        {
            return Read(key, defaultValue);
        }

        public static bool Get(string key, bool defaultValue)
        {
            return Read(key, defaultValue);
        }

        public static int Get(string key, int defaultValue)
        {
            return Read(key, defaultValue);
        }

        /// <summary>
        /// A null value removes the key, so a later Get returns its default.
        /// </summary>
        public static void Set(string key, string value)
        {
            Store.Set(key, value == null ? null : JsonValue.Create(value));
        }

        public static void Set(string key, bool value)
        {
            Store.Set(key, JsonValue.Create(value));
        }

        public static void Set(string key, int value)
        {
            Store.Set(key, JsonValue.Create(value));
        }

        /// <summary>
        /// A key stored with another type (say a string read as an int) throws rather than hiding the mistake.
        /// </summary>
        private static T Read<T>(string key, T defaultValue)
        {
            var node = Store.Get(key);
            if (node == null)
            {
                return defaultValue;
            }

            if (node is JsonValue value && value.TryGetValue(out T result))
            {
                return result;
            }

            throw new InvalidCastException($"Preference '{key}' holds {node.ToJsonString()}, which is not a {typeof(T).Name}.");
        }
    }
}
