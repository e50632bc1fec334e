/*
 * Tags the device in OneSignal with the user's id so that notifications can be targeted at that
 * user.
 */
using Evvoto.Mobile.Core.Interfaces;
using OneSignalSDK.Xamarin;

namespace Evvoto.Mobile.Core.Services
{
    public class PushNotificationService : IPushNotificationService
    {
        public PushNotificationService()
        {
        }

        public void SetUserTag(int userId)
        {
            // The id is sent as a string under the "UserId" tag key on OneSignal's default
            // instance.
            OneSignal.Default.SendTag("UserId", userId.ToString());
        }
    }
}
