// Stand-in for Microsoft.AppCenter (App Center SDK core, not served here): only the members RENBEMEX calls.
// Nothing is sent anywhere; Start records the secret and the services it was given.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly object _gate = new object();
        private static string _appSecret;
        private static Type[] _services = Array.Empty<Type>();

        /// <summary>
        /// The secret string given to the last Start call (null before any call).
        /// </summary>
        public static string AppSecret
        {
            get
            {
                lock (_gate)
                {
                    return _appSecret;
                }
            }
        }

        /// <summary>
        /// The service types given to the last Start call (empty before any call).
        /// </summary>
        public static IReadOnlyList<Type> Services
        {
            get
            {
                lock (_gate)
                {
                    return _services;
                }
            }
        }

        public static void Start(string appSecret, params Type[] services)
        {
            lock (_gate)
            {
                _appSecret = appSecret;
                _services = (Type[])(services ?? Array.Empty<Type>()).Clone();
            }
        }
    }
}
