// Stand-in for Xamarin.Essentials.Connectivity (not usable here): only the members RENBEMEX calls.
// This machine counts as online (its servers are on loopback); the change event exists but never fires.
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        internal ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }
}
