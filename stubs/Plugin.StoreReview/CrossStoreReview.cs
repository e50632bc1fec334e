// Stand-in for Plugin.StoreReview (app store listing / review prompt, not served here): only the members RENBEMEX calls.
// There is no store here: each request is kept in memory and printed as one line.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static StoreReviewImplementation Current { get; } = new StoreReviewImplementation();
    }

    public sealed class StoreReviewImplementation
    {
        private readonly List<string> _requests = new List<string>();

        internal StoreReviewImplementation()
        {
        }

        /// <summary>
        /// A snapshot of the requests made so far, e.g. "OpenStoreListing com.example.app" or
        /// "RequestReview testMode=False".
        /// </summary>
        public IReadOnlyList<string> Requests
        {
            get
            {
                lock (_requests)
                {
                    return _requests.ToArray();
                }
            }
        }

        public void OpenStoreListing(string appId)
        {
            Record($"OpenStoreListing {appId}");
        }

        public void OpenStoreReviewPage(string appId)
        {
            Record($"OpenStoreReviewPage {appId}");
        }

        public Task RequestReview(bool testMode)
        {
            Record($"RequestReview testMode={testMode}");
            return Task.CompletedTask;
        }

        private void Record(string request)
        {
            lock (_requests)
            {
                _requests.Add(request);
            }
            Console.WriteLine($"[store review] {request}");
        }
    }
}
