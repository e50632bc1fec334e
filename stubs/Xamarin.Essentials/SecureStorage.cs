// Stand-in for Xamarin.Essentials.SecureStorage (not usable here): only the members RENBEMEX calls.
// Values live in securestorage.json in FileSystem.AppDataDirectory, apart from the preferences; the file is
// created owner-only (mode 600) on Unix but is not encrypted.
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly JsonFileStore Store = new JsonFileStore("securestorage.json", true);

        /// <summary>
        /// Null when nothing is stored under the key.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            var node = Store.Get(key);
            return Task.FromResult(node == null ? null : node.GetValue<string>());
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value), $"SecureStorage cannot store null under '{key}'.");
            }

            Store.Set(key, JsonValue.Create(value));
            return Task.CompletedTask;
        }
    }
}
