// Stand-in for the phone (see Phone.cs): starts the real RENBEMEX.App on it and takes a user's commands, one a
// line, printing the screen after each:
//   tap <text or name>            a button, a tappable text, a list item or an alert's button
//   type <name or placeholder> <text>   (quote a target that holds spaces: type "Email address" ana@x.example)
//   back | show | quit
// The app's settings (RENBEMEX_API_URL, RENBEMEX_API_CONNECTION, ...) come from the environment; see README.
// RENBEMEX_BUILDAPP names builder calls to add to the app's own (comma-separated), e.g. SignUpWithRequiredPostcode.
using System;
using System.Collections.Generic;
using Evvoto.Mobile.Builder;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI.XamForms;
using Rg.Plugins.Popup.Services;
using Splat;

namespace StandInDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var phone = StartApp(Calls((Environment.GetEnvironmentVariable("RENBEMEX_BUILDAPP") ?? "")
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)));
            Console.WriteLine(phone.Show());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = Split(line);
                if (words.Count == 0)
                    continue;
                try
                {
                    switch (words[0].ToLowerInvariant())
                    {
                        case "tap" when words.Count == 2:
                            phone.Tap(words[1]);
                            break;
                        case "type" when words.Count >= 2:
                            phone.Type(words[1], words.Count > 2 ? words[2] : "");
                            break;
                        case "back":
                            phone.Back();
                            break;
                        case "show":
                            break;
                        case "quit":
                            return 0;
                        default:
                            Console.WriteLine("? tap <text or name> | type <name or placeholder> <text> | back | show | quit");
                            continue;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + (e is InvalidOperationException || e is TimeoutException ? e.Message : e.ToString()));
                    continue;
                }
                Console.WriteLine(phone.Show());
            }
            return 0;
        }

        /// <summary>
        /// Starts the real app on a new phone: the platform's registrations first, then RENBEMEX.App; then the
        /// BuildApp calls of a caller app that uses the same libraries, if any, after the app's own; then the JudoPay
        /// SDK's gateway.
        /// </summary>
        public static Phone StartApp(Action<BuildApp> build = null)
        {
            var phone = Phone.Start(() =>
            {
                var app = new RENBEMEX.App();
                build?.Invoke(new BuildApp());
                // The platform hands the JudoPay SDK the gateway the app is configured for.
                JudoDotNetXamarin.JudoStandIn.Gateway = Locator.Current.GetService<IPaymentConfiguration>().EnvironmentUrl;
                return app;
            }, () =>
            {
                XamFormsRegistrations.Register(Locator.CurrentMutable);
                Locator.CurrentMutable.RegisterConstant<IFingerprint>(new Fingerprint());
            });
            phone.Popups = () => PopupNavigation.Instance.PopupStack;
            return phone;
        }

        /// <summary>The builder calls named (public calls of BuildApp, e.g. "SignUpWithRequiredPostcode"), in order.</summary>
        public static Action<BuildApp> Calls(params string[] names) => builder =>
        {
            foreach (var call in names)
                (typeof(BuildApp).GetMethod(call, Type.EmptyTypes) ?? throw new ArgumentException($"BuildApp has no call {call}()")).Invoke(builder, null);
        };

        /// <summary>The command word, the target (quoted when it holds spaces) and the rest of the line.</summary>
        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var rest = line.Trim();
            while (rest.Length > 0 && words.Count < 2)
            {
                int end;
                if (rest[0] == '"' && (end = rest.IndexOf('"', 1)) > 0)
                {
                    words.Add(rest.Substring(1, end - 1));
                    rest = rest.Substring(end + 1).TrimStart();
                    continue;
                }
                end = words.Count == 0 || line.TrimStart().StartsWith("type", StringComparison.OrdinalIgnoreCase) ? rest.IndexOf(' ') : -1;
                words.Add(end < 0 ? rest : rest.Substring(0, end));
                rest = end < 0 ? "" : rest.Substring(end + 1).TrimStart();
            }
            if (rest.Length > 0)
                words.Add(rest);
            return words;
        }
    }
}
