/*
 * Tab layout modes with fixed values: Scrollable is 0 and Fixed is 1.
 */
namespace Evvoto.Mobile.Core
{
    public enum TabMode
    {
        Scrollable = 0,
        Fixed = 1,
    }
}
