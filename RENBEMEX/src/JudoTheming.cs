/*
 * Supplies the colours and JudoPay Theme objects used for the add-card, pay and top-up card
 * screens. The Pay colours read the AddCard ones, and PayTheme and TopUpTheme read the Pay
 * colours, so editing an AddCard colour restyles all three screens. Each Theme property builds a
 * new Theme on every read, so changing one returned Theme does not affect later reads.
 */
namespace RENBEMEX
{
    using Evvoto.Mobile.JudoPay;

    using JudoDotNetXamarin;

    using Xamarin.Forms;

    public class JudoTheming : IJudoTheming
    {
        #region IJudoTheming implementation.

        public Color AddCardNavbarColor => Color.FromHex("#FBB549");

        public Color AddCardNavbarTitleColor => Color.White;

        public Color AddCardButtonBackground => Color.FromHex("#FBB549");

        public Color AddCardButtonTextColor => Color.White;

        /// <summary>
        /// Titles and button labels are fixed English text, not I18N lookups. The eight-digit hex
        /// values are #AARRGGBB: #80FFFFFF is white and #80000000 is black, both with alpha 0x80,
        /// about half opacity.
        /// </summary>
        public Theme AddCardTheme => new Theme
        {
            PageTitle = "Add card",

            ButtonBackgroundColor = this.AddCardButtonBackground,
            BackgroundColor = Color.FromHex("#202020"),
            ButtonLabel = "REGISTER",
            ButtonTextColor = this.AddCardButtonTextColor,
            ErrorTextColor = Color.FromRgb(128, 0, 0),
            ShowSecurityMessage = true,
            SecurityMessageTextColor = Color.White,
            EntryTextColor = Color.White,
            PlaceholderTextColor = Color.White,
            LabelActiveTextColor = Color.White,
            LabelInactiveTextColor = Color.FromHex("#80FFFFFF"),
            OverlayBackgroundColor = Color.FromHex("#80000000")
        };

        public Color PayNavbarColor => this.AddCardNavbarColor;

        public Color PayNavbarTitleColor => this.AddCardNavbarTitleColor;

        public Color PayButtonBackground => this.AddCardButtonBackground;

        public Color PayButtonTextColor => this.AddCardButtonTextColor;

        /// <summary>
        /// Same settings as AddCardTheme apart from title and button label; its button colours come
        /// through the Pay properties, which equal the AddCard ones.
        /// </summary>
        public Theme PayTheme => new Theme
        {
            PageTitle = "Pay",

            ButtonBackgroundColor = this.PayButtonBackground,
            BackgroundColor = Color.FromHex("#202020"),
            ButtonLabel = "PAY",
            ButtonTextColor = this.PayButtonTextColor,
            ErrorTextColor = Color.FromRgb(128, 0, 0),
            ShowSecurityMessage = true,
            SecurityMessageTextColor = Color.White,
            EntryTextColor = Color.White,
            PlaceholderTextColor = Color.White,
            LabelActiveTextColor = Color.White,
            LabelInactiveTextColor = Color.FromHex("#80FFFFFF"),
            OverlayBackgroundColor = Color.FromHex("#80000000")
        };

        /// <summary>
        /// Differs from PayTheme only in PageTitle; the button still reads "PAY".
        /// </summary>
        public Theme TopUpTheme => new Theme
        {
            PageTitle = "Top up",

            ButtonBackgroundColor = this.PayButtonBackground,
            BackgroundColor = Color.FromHex("#202020"),
            ButtonLabel = "PAY",
            ButtonTextColor = this.PayButtonTextColor,
            ErrorTextColor = Color.FromRgb(128, 0, 0),
            ShowSecurityMessage = true,
            SecurityMessageTextColor = Color.White,
            EntryTextColor = Color.White,
            PlaceholderTextColor = Color.White,
            LabelActiveTextColor = Color.White,
            LabelInactiveTextColor = Color.FromHex("#80FFFFFF"),
            OverlayBackgroundColor = Color.FromHex("#80000000")
        };
    #endregion
    }
}
