namespace Evvoto.Mobile.Core.ViewModel
{
    public enum SelectionStatus
    {
        SelectingLocation,
        SelectingSite
    }
}
