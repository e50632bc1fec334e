/*
 * Severity levels numbered 0 to 3, with Info first and Critical last.
 */
namespace Evvoto.Mobile.Core
{
    public enum Severity
    {
        Info,
        Warning,
        Error,
        Critical
    }
}
