namespace Evvoto.Mobile.Core
{
    public enum Currency
    {
        Pound,
        Euro,
        Dollar
    }
}
