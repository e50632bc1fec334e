/*
 * Shared string names, most of them keys, plus one per-user key builder and default values for
 * string and int settings. The fields are plain static strings, so every reader sees the same
 * text. What is stored under each name is decided by the code that uses it.
 */
namespace Evvoto.Mobile.Core
{
    public static class Constants
    {
        public static string IsFirstLogin = "IsFirstLogin";

        public static string HostNeedToSearch = "HostNeedToSearch";

        public static string HostProfileRef = "HostProfileRef";

        /// <summary>
        /// Same text as the Icons.OnBoardingNext file name, minus the .png extension.
        /// </summary>
        public static string OnBoardingNext = "OnBoardingNext";

        public static string UserIcon = "UserIcon";
        
        public static string UserBiometricEnabled = "UserBiometricEnabled";

        public static string SecureUserName = "SecureUserName";

        public static string SecurePassword = "SecurePassword";

        public static string AppConnection = "AppConnection";

        /// <summary>
        /// The text here is CurrentUserId, not the field name, so always look it up through this
        /// field rather than by name.
        /// </summary>
        public static string UserIdKey = "CurrentUserId";

        public static string UserLoginKey = "CurrentUserLogin";

        public static string UserAdTokenKey = "UserAdToken";
        
        public static string UserSawIntroKey = "UserSawIntro";

        public static string IsOneSignalEnabledKey = "IsOneSignalEnabled";

        public static string IsFirstApplicationRunKey = "IsFirstApplicationRun";

        public static string SettingsDefaultString = "";

        /// <summary>
        /// All tab title keys follow the Tab_&lt;Name&gt;_Title pattern, for example
        /// Tab_Loyalty_Title.
        /// </summary>
        public static string TabChangeLocationTitleKey = "Tab_ChangeLocation_Title";

        public static string TabLoyaltyTitleKey = "Tab_Loyalty_Title";

        public static string TabMyBagTitleKey = "Tab_MyBag_Title";

        public static string TabOffersTitleKey = "Tab_Offers_Title";

        public static string TabOurMenuTitleKey = "Tab_OurMenu_Title";

        public static string TabRewardsTitleKey = "Tab_Rewards_Title";

        public static string TabServicesTitleKey = "Tab_Services_Title";

        public static string TabStoreDetailsTitleKey = "Tab_StoreDetails_Title";

        public static string TabTopUpTitleKey = "Tab_TopUp_Title";

        public static string DefaultLocationIdKey = "DefaultLocationId";

        public static string DefaultSiteIdKey = "DefaultSiteId";

        public static int SettingsDefaultInt = 0;

        /// <summary>
        /// Builds a per-user key: userId 42 gives UserReference_42.
        /// </summary>
        public static string UserReference(int userId) => $"UserReference_{userId}";

        public static string UserSignedId = "UserSignedId";

        public static string OnBoardingDone = "OnBoardingDone";

        public static string UserCardId = "UserCardId";

        public static string DoorKey = "DoorKey";
    }
}
