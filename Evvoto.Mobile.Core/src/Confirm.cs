/*
 * User lookup outcomes; UserIsInactive has the same value as UserNeedActivation.
 */
namespace Evvoto.Mobile.Core
{
    public enum Confirm
    {
        UserNotFound,
        UserNeedActivation,
        Yes,
        UserIsInactive = UserNeedActivation
    }
}
