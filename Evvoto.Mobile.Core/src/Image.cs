/*
 * File names of larger images such as backgrounds, logos and onboarding steps.
 * ImageSourceExtension maps ImageSource values onto some of them.
 */
namespace Evvoto.Mobile.Core
{
    public static class Image
    {
        public static string SplashBackground = "SplashBackground.png";

        public static string Default = "Default.png";
        
        public static string StartBackground = "StartBackground.png";

        public static string LoginBackground = "LoginBackground.png";
        
        public static string LogoAlternative = "LogoAlternative.png";

        public static string Logo = "Logo.png";

        /// <summary>
        /// Same file name as Icons.UserIcon.
        /// </summary>
        public static string UserIcon = "UserIcon.png";

        public static string OnBoardingNext = "OnBoardingNext.png";

        public static string OnBoardingStepOne = "OnBoardingStepOne.png";

        public static string OnBoardingStepTwo = "OnBoardingStepTwo.png";

        public static string OnBoardingStepThree = "OnBoardingStepThree.png";

        public static string TabLoyaltyBackground = "TabLoyaltyBackground.png";

        public static string TabOffersHeader = "TabOffersHeader.png";

        public static string SigUpHeader = "SigUpHeader.png";

        public static string MultiSelectorBackground = "MultiSelectorBackground.png";

        public static string MemberCard = "MemberCard.png";

        public static string UserBalanceBackground = "UserBalanceBackground.png";

        /// <summary>
        /// The file is ServiceBackground.png, with no s, unlike the field name.
        /// </summary>
        public static string ServicesBackground = "ServiceBackground.png";
    }
}
