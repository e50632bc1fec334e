// Stand-in for Xamarin.Essentials Browser, Launcher and PhoneDialer (not usable here): only the members RENBEMEX calls.
// There is no browser or other app here: each opened address is printed ("[browser] <uri>", "[launcher] <uri>")
// and kept in LastOpened so tests can read it.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        /// <summary>
        /// The address of the last OpenAsync call, or null before the first.
        /// </summary>
        public static Uri LastOpened { get; private set; }

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            LastOpened = uri ?? throw new ArgumentNullException(nameof(uri));
            Console.WriteLine($"[browser] {uri}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        /// <summary>
        /// The address of the last OpenAsync call, or null before the first.
        /// </summary>
        public static Uri LastOpened { get; private set; }

        public static Task OpenAsync(Uri uri)
        {
            LastOpened = uri ?? throw new ArgumentNullException(nameof(uri));
            Console.WriteLine($"[launcher] {uri}");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Named only by a using alias (Evvoto.Mobile.Core.ViewModel's LocationControlViewModel.cs); nothing dials,
    /// so it has no members.
    /// </summary>
    public static class PhoneDialer
    {
    }
}
