// Stand-in for JudoDotNetXamarin (JudoPay Xamarin.Forms SDK, not served here): only the members RENBEMEX sets.
using System.Collections.Generic;
using JudoPayDotNet.Enums;

namespace JudoDotNetXamarin
{
    /// <summary>
    /// Settings of one card registration or payment.
    /// </summary>
    public class Judo
    {
        public string JudoId { get; set; }

        public string Token { get; set; }

        public string Secret { get; set; }

        public JudoEnvironment Environment { get; set; }

        public decimal Amount { get; set; }

        public string Currency { get; set; }

        public string ConsumerReference { get; set; }

        public string PaymentReference { get; set; }

        public Dictionary<string, string> MetaData { get; set; }

        public Theme Theme { get; set; }

        public bool AmexAccepted { get; set; }

        public bool MaestroAccepted { get; set; }

        public bool AvsEnabled { get; set; }

        public bool RootedDevicesAllowed { get; set; }
    }
}
