namespace Evvoto.Mobile.Core
{
    public enum EntryState
    {
        Hold,
        Focused
    }
}
