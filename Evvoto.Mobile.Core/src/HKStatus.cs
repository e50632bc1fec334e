/*
 * Each status has a fixed number from 0 to 7, which stays the same if members are reordered.
 */
namespace Evvoto.Mobile.Core
{
    public enum HKStatus
    {
        HKStatus_DoNothing = 0,
        HKStatus_Freshen = 1,
        HKStatus_PartialClean = 2,
        HKStatus_FullClean = 3,
        HKStatus_Custom1 = 4,
        HKStatus_Custom2 = 5,
        HKStatus_Custom3 = 6,
        HKStatus_Custom4 = 7
    }
}
