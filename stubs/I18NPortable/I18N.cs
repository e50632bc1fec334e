// Stand-in for I18NPortable.I18N (not served here): only the members RENBEMEX calls.
//
// Locale files. Init(assembly) reads the embedded resources of that assembly whose names contain ".Locales."
// (or start with "Locales.") and end in ".txt"; the locale is the file name without ".txt", so Locales/en.txt
// (<EmbeddedResource Include="Locales\*.txt" />, resource "<RootNamespace>.Locales.en.txt") is locale "en".
// Each file is UTF-8 text, one entry per line:
//
//     # a comment (only at the start of a line)
//     Alert.OkText = OK
//     Offers.ItemsToGo = {0} more to go
//     UserSignUp.PasswordInstructions = Between {0} and {1} characters.\nUse a number.
//
// The key is everything before the first '=', the value everything after it, both trimmed; blank lines are skipped;
// "\n" in a value becomes a line break. A line without '=', an empty key or a repeated key makes Init throw.
// Values are used as composite format strings only when Translate is given arguments.
//
// Lookup. Init picks the locale for the current UI culture's language (an exact culture name first, then the
// two-letter language), else the fallback locale, else the first locale by name. A key missing from the chosen
// locale is looked up in the fallback locale; missing from both, it comes back wrapped in the not-found symbol
// ("*" → "*Some.Key*").
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace I18NPortable
{
    /// <summary>
    /// Raises PropertyChanged for Locale and the indexer ("Item[]") when the locale changes, so views bound to
    /// Strings[...] through ReactiveUI or Xamarin.Forms pick up the new language.
    /// </summary>
    public sealed class I18N : INotifyPropertyChanged
    {
        private const string LocalesFolder = "Locales.";

        private readonly object _gate = new object();

        private string _notFoundSymbol = "?";

        private string _fallbackLocale;

        // Locale name → resource name in _assembly, in name order.
        private SortedDictionary<string, string> _resources;

        private Assembly _assembly;

        // Replaced as a whole, so a reader on another thread sees either the old locale or the new one.
        private Loaded _loaded;

        private I18N()
        {
        }

        public static I18N Current { get; } = new I18N();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The locale in use, e.g. "en"; null before Init. Setting it to a shipped locale (case-insensitive) switches
        /// the translations; any other value throws.
        /// </summary>
        public string Locale
        {
            get => _loaded?.Locale;
            set
            {
                lock (_gate)
                {
                    if (_resources == null)
                    {
                        throw new InvalidOperationException("I18N.Current.Init(assembly) must run before the locale is set.");
                    }

                    var locale = _resources.Keys.FirstOrDefault(x => string.Equals(x, value, StringComparison.OrdinalIgnoreCase));
                    if (locale == null)
                    {
                        throw new ArgumentException($"No locale file for '{value}'; shipped: {string.Join(", ", _resources.Keys)}.", nameof(value));
                    }

                    if (locale == _loaded.Locale)
                    {
                        return;
                    }

                    _loaded = Load(locale);
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Locale)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            }
        }

        /// <summary>
        /// The translation of key, as Translate without arguments.
        /// </summary>
        public string this[string key] => Translate(key, null);

        /// <summary>
        /// The text put either side of a key that has no translation.
        /// </summary>
        public I18N SetNotFoundSymbol(string symbol)
        {
            _notFoundSymbol = symbol ?? string.Empty;
            return this;
        }

        /// <summary>
        /// The locale used when the current culture has no file, and for keys the chosen locale lacks. Set it before Init.
        /// </summary>
        public I18N SetFallbackLocale(string locale)
        {
            _fallbackLocale = locale;
            return this;
        }

        /// <summary>
        /// Loads the locale files embedded in assembly (see the top of this file); throws when it has none.
        /// </summary>
        public I18N Init(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            var resources = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var name in assembly.GetManifestResourceNames())
            {
                var locale = LocaleOf(name);
                if (locale != null)
                {
                    resources[locale] = name;
                }
            }

            if (resources.Count == 0)
            {
                throw new InvalidOperationException(
                    $"{assembly.GetName().Name} has no embedded locale file: add Locales/<locale>.txt (e.g. Locales/en.txt) as an EmbeddedResource.");
            }

            lock (_gate)
            {
                _assembly = assembly;
                _resources = resources;
                _loaded = Load(ChooseLocale(resources.Keys));
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Locale)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            return this;
        }

        /// <summary>
        /// The translation of key, formatted with args when any are given (current culture).
        /// </summary>
        internal string Translate(string key, object[] args)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            var loaded = _loaded ?? throw new InvalidOperationException("I18N.Current.Init(assembly) must run before anything is translated.");

            if (!loaded.Strings.TryGetValue(key, out var value)
                && (loaded.Fallback == null || !loaded.Fallback.TryGetValue(key, out value)))
            {
                return _notFoundSymbol + key + _notFoundSymbol;
            }

            if (args == null || args.Length == 0)
            {
                return value;
            }

            try
            {
                return string.Format(CultureInfo.CurrentCulture, value, args);
            }
            catch (FormatException e)
            {
                throw new FormatException($"Translation '{key}' (\"{value}\") does not fit {args.Length} argument(s): {e.Message}", e);
            }
        }

        private static string LocaleOf(string resourceName)
        {
            if (!resourceName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var start = resourceName.LastIndexOf("." + LocalesFolder, StringComparison.Ordinal);
            if (start >= 0)
            {
                start += LocalesFolder.Length + 1;
            }
            else if (resourceName.StartsWith(LocalesFolder, StringComparison.Ordinal))
            {
                start = LocalesFolder.Length;
            }
            else
            {
                return null;
            }

            var locale = resourceName.Substring(start, resourceName.Length - start - ".txt".Length);
            return locale.Length == 0 || locale.Contains('.') ? null : locale;
        }

        private string ChooseLocale(IEnumerable<string> locales)
        {
            var culture = CultureInfo.CurrentUICulture;
            var language = culture.TwoLetterISOLanguageName;

            return locales.FirstOrDefault(x => string.Equals(x, culture.Name, StringComparison.OrdinalIgnoreCase))
                   ?? locales.FirstOrDefault(x => string.Equals(x, language, StringComparison.OrdinalIgnoreCase))
                   ?? locales.FirstOrDefault(x => string.Equals(x.Split('-', '_')[0], language, StringComparison.OrdinalIgnoreCase))
                   ?? locales.FirstOrDefault(x => string.Equals(x, _fallbackLocale, StringComparison.OrdinalIgnoreCase))
                   ?? locales.First();
        }

        private Loaded Load(string locale)
        {
            var fallback = _resources.Keys.FirstOrDefault(x => string.Equals(x, _fallbackLocale, StringComparison.OrdinalIgnoreCase));
            return new Loaded(
                locale,
                Read(_resources[locale]),
                fallback == null || fallback == locale ? null : Read(_resources[fallback]));
        }

        private Dictionary<string, string> Read(string resourceName)
        {
            var strings = new Dictionary<string, string>(StringComparer.Ordinal);
            using var stream = _assembly.GetManifestResourceStream(resourceName);
            using var reader = new StreamReader(stream, System.Text.Encoding.UTF8, true);

            var number = 0;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                number++;
                var text = line.Trim();
                if (text.Length == 0 || text.StartsWith('#'))
                {
                    continue;
                }

                var equals = text.IndexOf('=');
                var key = equals < 0 ? string.Empty : text.Substring(0, equals).Trim();
                if (key.Length == 0)
                {
                    throw new InvalidDataException($"{resourceName} line {number}: expected 'key = value', found \"{text}\".");
                }

                if (strings.ContainsKey(key))
                {
                    throw new InvalidDataException($"{resourceName} line {number}: key '{key}' appears twice.");
                }

                strings.Add(key, text.Substring(equals + 1).Trim().Replace("\\n", "\n"));
            }

            return strings;
        }

        private sealed record Loaded(string Locale, IReadOnlyDictionary<string, string> Strings, IReadOnlyDictionary<string, string> Fallback);
    }
}
