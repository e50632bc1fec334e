/*
 * Entry states; Unfocused, NotFocused, Normal and None all equal Hold.
 */
namespace Evvoto.Mobile.Core
{
    public enum EntryState
    {
        Hold,
        Focused,
        Error,
        Unfocused = Hold,
        NotFocused = Hold,
        Normal = Hold,
        None = Hold,
        Active = Focused
    }
}
