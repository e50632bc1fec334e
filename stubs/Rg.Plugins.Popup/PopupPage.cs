// Stand-in for Rg.Plugins.Popup (not served here): only the members RENBEMEX calls.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the current page by PopupNavigation. It is an ordinary ContentPage: the
    /// popup stack sends it Appearing when pushed and Disappearing when popped; the page below
    /// gets neither. OnBackButtonPressed is Page's own virtual (UserReLogin overrides it).
    /// </summary>
    public class PopupPage : ContentPage
    {
    }
}
