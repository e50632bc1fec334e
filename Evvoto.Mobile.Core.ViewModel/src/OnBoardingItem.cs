/*
 * A plain data holder pairing a display text with an image source string.
 */
namespace Evvoto.Mobile.Core.ViewModel
{
    public class OnBoardingItem
    {
        public string Text { get; set; }
        public string ImageSource { get; set; }
    }
}
