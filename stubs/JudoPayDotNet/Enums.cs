// Stand-in for JudoPayDotNet.Enums (JudoPay .NET SDK, not served here): only the types RENBEMEX names.
namespace JudoPayDotNet.Enums
{
    public enum JudoEnvironment
    {
        Sandbox,
        Live
    }

    /// <summary>
    /// Card networks, parsed by name from a saved card's cardType. The numbers follow the card type
    /// index that Evvoto.Mobile.JudoPay's CardTypes list uses; only the networks the app accepts are listed.
    /// </summary>
    public enum CardNetwork
    {
        Unknown = 0,
        Visa = 1,
        Mastercard = 2,
        Amex = 8,
        Maestro = 10
    }
}
