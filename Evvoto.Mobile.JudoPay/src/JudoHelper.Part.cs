namespace Evvoto.Mobile.JudoPay
{
    public static partial class JudoHelper
    {
        /// <summary>
        /// The decrypted gateway string is "token|secret": first gives the text before the first '|',
        /// otherwise the text after it.
        /// </summary>
        private static string GetPart(string value, bool first)
        {
            var index = value.IndexOf('|');
            return first ? value.Substring(0, index) : value.Substring(index + 1);
        }
    }
}
