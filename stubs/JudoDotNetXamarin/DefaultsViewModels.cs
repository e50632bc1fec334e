// Stand-in for JudoDotNetXamarin's page defaults (JudoPay Xamarin.Forms SDK, not served here): only the
// constructors RENBEMEX calls.
using JudoPayDotNet.Enums;

namespace JudoDotNetXamarin
{
    /// <summary>
    /// Values to pre-fill on the card registration page; the stand-in page has nothing to pre-fill.
    /// </summary>
    public class PaymentDefaultsViewModel
    {
    }

    /// <summary>
    /// The saved card a token payment is made with.
    /// </summary>
    public class TokenPaymentDefaultsViewModel
    {
        public TokenPaymentDefaultsViewModel(string lastFour, string expiry, string cardToken, string consumerToken, CardNetwork cardNetwork)
        {
            LastFour = lastFour;
            CardToken = cardToken;
            ConsumerToken = consumerToken;
            CardNetwork = cardNetwork;
        }

        internal string LastFour { get; }

        internal string CardToken { get; }

        internal string ConsumerToken { get; }

        internal CardNetwork CardNetwork { get; }
    }
}
