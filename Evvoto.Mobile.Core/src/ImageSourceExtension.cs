/*
 * Maps each ImageSource value to its file name in Image, so callers choose images by enum value
 * rather than by string.
 */
using System;

namespace Evvoto.Mobile.Core
{
    public static class ImageSourceExtension
    {
        public static string GetName(this ImageSource source)
        {
            switch (source)
            {
                case ImageSource.StartBackground:
                    return Image.StartBackground;
                case ImageSource.UserIcon:
                    return Image.UserIcon;
                case ImageSource.OnBoardingNext:
                    return Image.OnBoardingNext;
                case ImageSource.Default:
                    return Image.Default;
                case ImageSource.Logo:
                    return Image.Logo;
                // The carousel steps use the OnBoardingStep files, so CarouselStepTwo gives
                // OnBoardingStepTwo.png.
                case ImageSource.CarouselStepOne:
                    return Image.OnBoardingStepOne;
                case ImageSource.CarouselStepTwo:
                    return Image.OnBoardingStepTwo;
                case ImageSource.CarouselStepThree:
                    return Image.OnBoardingStepThree;
                default:
                    // Reached only by values outside the enum, such as (ImageSource)42.
                    throw new ArgumentOutOfRangeException(nameof(source), source, null);
            }
        }
    }
}
