/*
 * Social networks plus NONE. FACEBOOK is 0, so the default value is FACEBOOK.
 */
namespace Evvoto.Mobile.Core
{
    public enum SocialNetworkType
    {
        FACEBOOK,
        INSTAGRAM,
        TWITTER,
        NONE,
    }
}
