/*
 * Order steps; each alias equals a base step, for example Sites equals Site.
 */
namespace Evvoto.Mobile.Core
{
    public enum OrderStep
    {
        Location,
        Site,
        Delivery,
        Vat,
        DeliveryLocation = Delivery,
        Locations = Location,
        Sites = Site,
        DeliveryLocations = Delivery,
        VatTypes = Vat
    }
}
