/*
 * Two-value outcome. Ok is 0, so default(Result) is Ok.
 */
namespace Evvoto.Mobile.Core
{
    public enum Result
    {
        Ok,
        Error,
    }
}
