// Stand-in for the platform key/value stores behind Xamarin.Essentials Preferences and SecureStorage.
// One JSON object per file in FileSystem.AppDataDirectory; every call reads the file again, so a second
// process sees the first one's writes. Writes go to a temporary file that then replaces the old one.
using System;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Xamarin.Essentials
{
    internal sealed class JsonFileStore
    {
        private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions
        {
            WriteIndented = true,

            // A local file read by people too: keep '+', quotes and non-ASCII text as they are.
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private readonly string _fileName;

        private readonly bool _ownerOnly;

        private readonly object _gate = new object();

        /// <param name="ownerOnly">On Unix, create the file readable and writable by its owner only (mode 600).</param>
        public JsonFileStore(string fileName, bool ownerOnly)
        {
            _fileName = fileName;
            _ownerOnly = ownerOnly;
        }

        /// <summary>
        /// The stored value, or null when the key is absent.
        /// </summary>
        public JsonNode Get(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            lock (_gate)
            {
                var values = Load(FilePath());
                return values.TryGetPropertyValue(key, out var node) ? node?.DeepClone() : null;
            }
        }

        /// <summary>
        /// Stores the value; a null value removes the key.
        /// </summary>
        public void Set(string key, JsonNode value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            lock (_gate)
            {
                var path = FilePath();
                var values = Load(path);
                if (value == null)
                {
                    if (!values.Remove(key))
                    {
                        return;
                    }
                }
                else
                {
                    values[key] = value;
                }

                Save(path, values);
            }
        }

        private string FilePath()
        {
            return Path.Combine(FileSystem.AppDataDirectory, _fileName);
        }

        private static JsonObject Load(string path)
        {
            if (!File.Exists(path))
            {
                return new JsonObject();
            }

            try
            {
                var node = JsonNode.Parse(File.ReadAllText(path));
                if (node is JsonObject values)
                {
                    return values;
                }
            }
            catch (JsonException e)
            {
                throw new InvalidDataException($"{path} is not valid JSON: {e.Message}", e);
            }

            throw new InvalidDataException($"{path} must hold one JSON object of key/value pairs.");
        }

        private void Save(string path, JsonObject values)
        {
            var temporary = $"{path}.{Environment.ProcessId}.tmp";
            var options = new FileStreamOptions { Mode = FileMode.Create, Access = FileAccess.Write };
            if (_ownerOnly && !OperatingSystem.IsWindows())
            {
                options.UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite;
            }

            using (var writer = new StreamWriter(temporary, new UTF8Encoding(false), options))
            {
                writer.Write(values.ToJsonString(WriteOptions));
            }

            File.Move(temporary, path, true);
        }
    }
}
