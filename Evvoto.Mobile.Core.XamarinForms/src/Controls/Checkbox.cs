namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// A tick box: Xamarin.Forms' CheckBox (IsChecked, Color; a tap toggles it).
    /// </summary>
    public class Checkbox : Xamarin.Forms.CheckBox
    {
    }
}
