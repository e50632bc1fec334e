namespace Evvoto.Mobile.Core
{
    public enum OrderStep
    {
        Location,
        Site,
        Delivery,
        Vat
    }
}
