namespace Evvoto.Mobile.Core.Interactions
{
    public enum InteractionType
    {
        Alert,
        Confirm,
        Toast,
    }
}
