/*
 * API areas, numbered 0 to 3 in declared order.
 */
namespace Evvoto.Mobile.Core
{
    public enum ApiUsed
    {
        Core,
        Loyalty,
        Oath,
        Ordering,
    }
}
