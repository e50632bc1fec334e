// Stand-in for JudoDotNetXamarin's card pages (JudoPay Xamarin.Forms SDK, not served here): only the members
// RENBEMEX calls. No card form and no gateway: the page shows a title, a line of text and one button; pressing
// it raises ResultHandler with JudoStandIn's answer ("declined" unless a test approved the next one).
using System;
using System.Globalization;
using JudoPayDotNet.Models;
using Xamarin.Forms;

namespace JudoDotNetXamarin
{
    public class RegisterCardPage : ContentPage
    {
        private readonly Judo _judo;

        public RegisterCardPage(Judo judo) : this(judo, null)
        {
        }

        public RegisterCardPage(Judo judo, PaymentDefaultsViewModel defaults)
        {
            _judo = judo ?? throw new ArgumentNullException(nameof(judo));
            CardPageLayout.Build(this, judo.Theme, "Register card", "Register a card", Press);
        }

        public event EventHandler<IResult<ITransactionResult>> ResultHandler;

        private void Press()
        {
            ResultHandler?.Invoke(this, JudoStandIn.Answer(_judo, null));
        }
    }

    public class TokenPaymentPage : ContentPage
    {
        private readonly Judo _judo;
        private readonly TokenPaymentDefaultsViewModel _card;

        public TokenPaymentPage(Judo judo, TokenPaymentDefaultsViewModel defaults)
        {
            _judo = judo ?? throw new ArgumentNullException(nameof(judo));
            _card = defaults;
            var amount = judo.Amount.ToString("0.00", CultureInfo.InvariantCulture);
            var text = defaults == null
                ? $"Pay {amount} {judo.Currency}"
                : $"Pay {amount} {judo.Currency} with {defaults.CardNetwork} ending {defaults.LastFour}";
            CardPageLayout.Build(this, judo.Theme, "Pay", text, Press);
        }

        public event EventHandler<IResult<ITransactionResult>> ResultHandler;

        private void Press()
        {
            ResultHandler?.Invoke(this, JudoStandIn.Answer(_judo, _card));
        }
    }

    internal static class CardPageLayout
    {
        /// <summary>
        /// Title and button label come from the theme when it sets them, otherwise from fallback.
        /// </summary>
        internal static void Build(ContentPage page, Theme theme, string fallback, string text, Action press)
        {
            page.Title = string.IsNullOrEmpty(theme?.PageTitle) ? fallback : theme.PageTitle;
            var button = new Button
            {
                Text = string.IsNullOrEmpty(theme?.ButtonLabel) ? fallback : theme.ButtonLabel
            };
            button.Clicked += (sender, e) => press();
            var label = new Label
            {
                Text = text
            };
            if (theme != null)
            {
                page.BackgroundColor = theme.BackgroundColor;
                button.BackgroundColor = theme.ButtonBackgroundColor;
                button.TextColor = theme.ButtonTextColor;
                label.TextColor = theme.LabelActiveTextColor;
            }
            page.Content = new StackLayout
            {
                Children =
                {
                    label,
                    button
                }
            };
        }
    }
}
