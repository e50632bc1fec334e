// Stand-in for Xamarin.CommunityToolkit (not served here): only the members RENBEMEX calls.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigableElementExtensions
    {
        /// <summary>The text of the last toast shown (stand-in only: the device reads it).</summary>
        public static string LastToastMessage { get; private set; }

        /// <summary>
        /// Shows a toast: the message is kept in <see cref="LastToastMessage"/> and printed to the
        /// console as "[toast] message". The task completes at once (nothing to dismiss on a console).
        /// </summary>
        public static Task DisplayToastAsync(this VisualElement visualElement, string message, int durationMilliseconds = 3000)
        {
            if (visualElement == null)
            {
                throw new ArgumentNullException(nameof(visualElement));
            }

            LastToastMessage = message;
            Console.WriteLine("[toast] " + message);
            return Task.CompletedTask;
        }
    }
}
