namespace Evvoto.Mobile.Core
{
    public enum EntryValidation
    {
        Hold,
        Validating,
        Valid,
        Invalid
    }
}
