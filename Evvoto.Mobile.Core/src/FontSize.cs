/*
 * Four font size steps, from Small (0) to Huge (3).
 */
namespace Evvoto.Mobile.Core
{
    public enum FontSize
    {
        Small, Normal, Large, Huge
    }
}
