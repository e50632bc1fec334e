// Stand-in for Microsoft.AppCenter.Analytics (App Center SDK, not served here): only the members RENBEMEX calls.
// Events are kept in memory, in the order they were tracked, so tests can read them.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// One call to Analytics.TrackEvent: the name and a copy of the properties (empty when none were given).
    /// </summary>
    public sealed record TrackedEvent(string Name, IReadOnlyDictionary<string, string> Properties);

    public static class Analytics
    {
        private static readonly List<TrackedEvent> _events = new List<TrackedEvent>();

        /// <summary>
        /// A snapshot of every event tracked so far.
        /// </summary>
        public static IReadOnlyList<TrackedEvent> Events
        {
            get
            {
                lock (_events)
                {
                    return _events.ToArray();
                }
            }
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var copy = properties == null
                ? new Dictionary<string, string>()
                : new Dictionary<string, string>(properties);
            lock (_events)
            {
                _events.Add(new TrackedEvent(name, copy));
            }
        }
    }
}
