// Stand-in for JudoDotNetXamarin's card pages (JudoPay Xamarin.Forms SDK, not served here): only the members
// RENBEMEX calls. The registration page takes a card's number and expiry date, the token payment page pays with the
// saved card; pressing the button sends them to the gateway (JudoStandIn) and raises ResultHandler with its answer.
using System;
using System.Collections.Generic;
using System.Globalization;
using JudoPayDotNet.Models;
using Xamarin.Forms;

namespace JudoDotNetXamarin
{
    public class RegisterCardPage : ContentPage
    {
        private readonly Judo _judo;
        private readonly Entry _number = new Entry { Placeholder = "Card number", Text = "4976000000003436" };
        private readonly Entry _expiry = new Entry { Placeholder = "Expiry date", Text = "12/30" };

        public RegisterCardPage(Judo judo) : this(judo, null)
        {
        }

        public RegisterCardPage(Judo judo, PaymentDefaultsViewModel defaults)
        {
            _judo = judo ?? throw new ArgumentNullException(nameof(judo));
            CardPageLayout.Build(this, judo.Theme, "Register card", "Register a card", Press, _number, _expiry);
        }

        public event EventHandler<IResult<ITransactionResult>> ResultHandler;

        private async void Press()
        {
            var card = new Dictionary<string, object> { ["cardNumber"] = _number.Text, ["expiryDate"] = _expiry.Text };
            ResultHandler?.Invoke(this, await JudoStandIn.Send("registercard", _judo, card));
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

        private async void Press()
        {
            var card = new Dictionary<string, object> { ["cardToken"] = _card?.CardToken, ["consumerToken"] = _card?.ConsumerToken };
            ResultHandler?.Invoke(this, await JudoStandIn.Send("payments", _judo, card));
        }
    }

    internal static class CardPageLayout
    {
        /// <summary>
        /// Title and button label come from the theme when it sets them, otherwise from fallback.
        /// </summary>
        internal static void Build(ContentPage page, Theme theme, string fallback, string text, Action press, params Entry[] entries)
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
            var layout = new StackLayout
            {
                Children =
                {
                    label
                }
            };
            foreach (var entry in entries)
            {
                layout.Children.Add(entry);
            }
            layout.Children.Add(button);
            if (theme != null)
            {
                page.BackgroundColor = theme.BackgroundColor;
                button.BackgroundColor = theme.ButtonBackgroundColor;
                button.TextColor = theme.ButtonTextColor;
                label.TextColor = theme.LabelActiveTextColor;
            }
            page.Content = layout;
        }
    }
}
