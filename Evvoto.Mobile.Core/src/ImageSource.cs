/*
 * Named images; ImageSourceExtension.GetName turns each one into a file name.
 */
namespace Evvoto.Mobile.Core
{
    public enum ImageSource
    {
        Default,
        Logo,
        StartBackground,
        UserIcon,
        OnBoardingNext,
        CarouselStepOne,
        CarouselStepTwo,
        CarouselStepThree
    }
}
