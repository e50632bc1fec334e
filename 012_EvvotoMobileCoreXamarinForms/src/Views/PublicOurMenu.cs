using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Views
{
    /// <summary>
    /// Page of the public (hard-coded) menu; only named by Builder's UseHardcodedMenu.
    /// </summary>
    public class PublicOurMenu : ContentPage
    {
    }
}
