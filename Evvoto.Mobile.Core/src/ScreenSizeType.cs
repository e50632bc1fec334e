/*
 * Chooses a screen dimension: Width is 0 and Height is 1.
 */
namespace Evvoto.Mobile.Core
{
    public enum ScreenSizeType
    {
        Width,
        Height
    }
}
