/*
 * Tag strings declared as const, so each use compiles the text in directly.
 */
namespace Evvoto.Mobile.Core
{
    public static class CacheTag
    {
        public const string Session = "Session";
        public const string EVoucher = "EVoucher";
    }
}
