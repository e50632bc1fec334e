using JudoDotNetXamarin;
using Xamarin.Forms;

namespace Evvoto.Mobile.JudoPay
{
    /// <summary>
    /// Colours and themes of the JudoPay pages, given by the app project.
    /// </summary>
    public interface IJudoTheming
    {
        Color AddCardNavbarColor { get; }

        Color AddCardNavbarTitleColor { get; }

        Theme AddCardTheme { get; }

        Theme PayTheme { get; }

        Theme TopUpTheme { get; }
    }
}
