using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Views
{
    /// <summary>
    /// Page of a public (hard-coded) menu product; only named by Builder's UseHardcodedMenu.
    /// </summary>
    public class PublicProductDetail : ContentPage
    {
    }
}
