/*
 * Four validation states with aliases. Ok equals Hold, while OK equals Valid.
 */
namespace Evvoto.Mobile.Core
{
    public enum EntryValidation
    {
        Hold,
        Validating,
        Valid,
        Invalid,
        Pending = Validating,
        Ok = Hold,
        ValidationSuccess = Valid,
        ValidationError = Invalid,
        None = Hold,
        OK = Valid,
        Validate = Validating,
        Error = Invalid,
        Indifferent = Hold
    }
}
