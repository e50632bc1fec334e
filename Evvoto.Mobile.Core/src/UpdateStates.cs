/*
 * Three update states. True is 0, so default(UpdateStates) is True.
 */
namespace Evvoto.Mobile.Core
{
    public enum UpdateStates
    {
        True, False, Required
    }
}
