// Stand-in for Microsoft.AppCenter.Crashes (App Center SDK, not served here): only the members RENBEMEX calls.
// Handled errors are kept in memory, in the order they were tracked, so tests can read them.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// One call to Crashes.TrackError: the exception and a copy of the properties (empty when none were given).
    /// </summary>
    public sealed record TrackedError(Exception Exception, IReadOnlyDictionary<string, string> Properties);

    public static class Crashes
    {
        private static readonly List<TrackedError> _errors = new List<TrackedError>();

        /// <summary>
        /// A snapshot of every error tracked so far.
        /// </summary>
        public static IReadOnlyList<TrackedError> Errors
        {
            get
            {
                lock (_errors)
                {
                    return _errors.ToArray();
                }
            }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var copy = properties == null
                ? new Dictionary<string, string>()
                : new Dictionary<string, string>(properties);
            lock (_errors)
            {
                _errors.Add(new TrackedError(exception, copy));
            }
        }
    }
}
