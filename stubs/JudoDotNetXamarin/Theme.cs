// Stand-in for JudoDotNetXamarin's Theme (JudoPay Xamarin.Forms SDK, not served here): only the members RENBEMEX sets.
using Xamarin.Forms;

namespace JudoDotNetXamarin
{
    /// <summary>
    /// Look of the card pages. The stand-in pages use the title, the button label and the page,
    /// button and text colours; the other values are only held.
    /// </summary>
    public class Theme
    {
        public string PageTitle { get; set; }

        public string ButtonLabel { get; set; }

        public Color BackgroundColor { get; set; } = Color.Default;

        public Color ButtonBackgroundColor { get; set; } = Color.Default;

        public Color ButtonTextColor { get; set; } = Color.Default;

        public Color ErrorTextColor { get; set; } = Color.Default;

        public bool ShowSecurityMessage { get; set; }

        public Color SecurityMessageTextColor { get; set; } = Color.Default;

        public Color EntryTextColor { get; set; } = Color.Default;

        public Color PlaceholderTextColor { get; set; } = Color.Default;

        public Color LabelActiveTextColor { get; set; } = Color.Default;

        public Color LabelInactiveTextColor { get; set; } = Color.Default;

        public Color OverlayBackgroundColor { get; set; } = Color.Default;
    }
}
