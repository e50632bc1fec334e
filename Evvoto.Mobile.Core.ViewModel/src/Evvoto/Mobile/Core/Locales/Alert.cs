/*
 * Declares an internal class Alert whose only member is an empty public constructor.
 */
namespace Evvoto.Mobile.Core.Locales {
    class Alert {
        public Alert() {
        }
    }
}
