/*
 * Three fetch modes, numbered 0 to 2 in declared order.
 */
namespace Evvoto.Mobile.Core
{
    public enum FetchSitesTypes
    {
        LocationId,
        SiteId,
        All
    }
}
