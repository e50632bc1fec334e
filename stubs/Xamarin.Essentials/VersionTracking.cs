// Stand-in for Xamarin.Essentials.VersionTracking (not usable here): only the members RENBEMEX calls.
// The version comes from the entry assembly: <Version>1.2.3.45</Version> gives CurrentVersion "1.2.3" and
// CurrentBuild "45" (the Android versionName / versionCode pair). Track() keeps every version and build seen in
// Preferences, under "VersionTracking.Versions" and "VersionTracking.Builds" ('|'-separated).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";

        private const string BuildsKey = "VersionTracking.Builds";

        private static readonly object Gate = new object();

        private static readonly Version EntryVersion = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);

        public static string CurrentVersion => string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", EntryVersion.Major, EntryVersion.Minor, Math.Max(EntryVersion.Build, 0));

        public static string CurrentBuild => Math.Max(EntryVersion.Revision, 0).ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Records this launch's version and build; calling it again in the same run changes nothing.
        /// </summary>
        public static void Track()
        {
            lock (Gate)
            {
                Remember(VersionsKey, CurrentVersion);
                Remember(BuildsKey, CurrentBuild);
            }
        }

        private static void Remember(string key, string value)
        {
            var seen = Preferences.Get(key, string.Empty);
            if (seen.Split('|', StringSplitOptions.RemoveEmptyEntries).Contains(value))
            {
                return;
            }

            Preferences.Set(key, seen.Length == 0 ? value : seen + "|" + value);
        }
    }
}
