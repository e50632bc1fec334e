// Stand-in for OneSignalSDK.Xamarin (OneSignal push notifications, not served here): only the members RENBEMEX calls.
// No push service here: the app id, the tags and the permission prompts are kept in memory; a prompt
// answers "not allowed" (false) unless PromptAnswer is set.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OneSignalSDK.Xamarin
{
    public sealed class OneSignal
    {
        private readonly object _gate = new object();
        private readonly Dictionary<string, string> _tags = new Dictionary<string, string>();
        private string _appId;
        private int _promptCount;
        private bool _promptAnswer;

        private OneSignal()
        {
        }

        public static OneSignal Default { get; } = new OneSignal();

        /// <summary>
        /// The app id given to the last Initialize call (null before any call).
        /// </summary>
        public string AppId
        {
            get
            {
                lock (_gate)
                {
                    return _appId;
                }
            }
        }

        /// <summary>
        /// A snapshot of the tags sent so far; sending a key again replaces its value.
        /// </summary>
        public IReadOnlyDictionary<string, string> Tags
        {
            get
            {
                lock (_gate)
                {
                    return new Dictionary<string, string>(_tags);
                }
            }
        }

        /// <summary>
        /// How many times the user was asked for notification permission.
        /// </summary>
        public int PromptCount
        {
            get
            {
                lock (_gate)
                {
                    return _promptCount;
                }
            }
        }

        /// <summary>
        /// What the (imaginary) user answers to the permission prompt; false unless a test sets it.
        /// </summary>
        public bool PromptAnswer
        {
            get
            {
                lock (_gate)
                {
                    return _promptAnswer;
                }
            }
            set
            {
                lock (_gate)
                {
                    _promptAnswer = value;
                }
            }
        }

        public void Initialize(string appId)
        {
            lock (_gate)
            {
                _appId = appId;
            }
        }

        public Task<bool> PromptForPushNotificationsWithUserResponse()
        {
            lock (_gate)
            {
                _promptCount++;
                return Task.FromResult(_promptAnswer);
            }
        }

        public void SendTag(string key, string value)
        {
            lock (_gate)
            {
                _tags[key] = value;
            }
        }
    }
}
