namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// An EntryUnderlined for a date, typed as text in the view model's DateFormat
    /// (EntryUnderlinedViewModel.DateFormat, "dd-MM-yyyy" unless set).
    /// </summary>
    public class EntryDateUnderlined : EntryUnderlined
    {
    }
}
