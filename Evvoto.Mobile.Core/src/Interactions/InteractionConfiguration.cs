/*
 * Describes one alert, confirm or toast for the code that shows it. The three factory methods fill
 * only the fields their type uses and leave the rest null.
 */
using System;

namespace Evvoto.Mobile.Core.Interactions
{
    public class InteractionConfiguration
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Ok { get; set; }
        public string Cancel { get; set; }
        public InteractionType InteractionType { get; set; }
        public TimeSpan? TimeToDismissToast { get; set; }

        /// <summary>
        /// A null title, ok or cancel is stored as null, because this class supplies no default
        /// button text.
        /// </summary>
        public static InteractionConfiguration Confirm(string message, string title = null, string ok = null, string cancel = null) => new InteractionConfiguration
        {
            InteractionType = InteractionType.Confirm,
            Title = title,
            Message = message,
            Ok = ok,
            Cancel = cancel,
        };

        /// <summary>
        /// A toast carries no message; its text goes in Title. A null timeToDismiss leaves
        /// TimeToDismissToast null.
        /// </summary>
        public static InteractionConfiguration Toast(string title, TimeSpan? timeToDismiss = null) => new InteractionConfiguration
        {
            InteractionType = InteractionType.Toast,
            Title = title,
            TimeToDismissToast = timeToDismiss,
        };

        public static InteractionConfiguration Alert(string message, string title = null, string ok = null) => new InteractionConfiguration
        {
            InteractionType = InteractionType.Alert,
            Message = message,
            Title = title,
            Ok = ok,
        };
    }
}
