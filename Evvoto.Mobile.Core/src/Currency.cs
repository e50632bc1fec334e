/*
 * Currencies; each alias shares a value, for example GBP equals Pound.
 */
namespace Evvoto.Mobile.Core
{
    public enum Currency
    {
        Pound,
        Euro,
        Dollar,
        GBP = Pound,
        EUR = Euro,
        USD = Dollar,
        Eur = Euro,
        Usd = Dollar
    }
}
