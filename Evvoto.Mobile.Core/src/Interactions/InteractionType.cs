/*
 * Three interaction kinds with many aliases; for example Error, Info and Basic all equal Alert.
 */
namespace Evvoto.Mobile.Core.Interactions
{
    public enum InteractionType
    {
        Alert,
        Confirm,
        Toast,
        YesNo = Confirm,
        Info = Alert,
        Notification = Toast,
        Confirmation = Confirm,
        YesNoDialog = Confirm,
        Error = Alert,
        Ok = Alert,
        Instant = Alert,
        Complicated = Alert,
        CONFIRMATION = Confirm,
        Basic = Alert,
    }
}
