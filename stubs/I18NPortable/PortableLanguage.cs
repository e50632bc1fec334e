// Stand-in for I18NPortable.PortableLanguage (not served here): only the members RENBEMEX calls.
namespace I18NPortable
{
    /// <summary>
    /// A language the user can pick; Locale names a shipped locale file, e.g. "en".
    /// </summary>
    public class PortableLanguage
    {
        public string Locale { get; set; }
    }
}
