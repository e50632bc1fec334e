// Stand-in for I18NPortable.Extensions (not served here): only the members RENBEMEX calls.
namespace I18NPortable
{
    public static class Extensions
    {
        /// <summary>
        /// I18N.Current's translation of key, formatted with args when any are given.
        /// </summary>
        public static string Translate(this string key, params object[] args)
        {
            return I18N.Current.Translate(key, args);
        }
    }
}
