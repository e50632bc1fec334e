/*
 * Turns a network name into a SocialNetworkType. Only exact uppercase INSTAGRAM, TWITTER or
 * FACEBOOK match; anything else, including null or lowercase text, gives NONE.
 */
namespace Evvoto.Mobile.Core
{
    public static class SocialNetworkExtension
    {
        public static SocialNetworkType GetType(string type)
        {
            var response = SocialNetworkType.NONE;
            switch (type)
            {
                case "INSTAGRAM":
                    response = SocialNetworkType.INSTAGRAM;
                    break;
                case "TWITTER":
                    response = SocialNetworkType.TWITTER;
                    break;
                case "FACEBOOK":
                    response = SocialNetworkType.FACEBOOK;
                    break;
            }

            return response;
        }

    }
}
