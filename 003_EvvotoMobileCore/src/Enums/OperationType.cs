namespace Evvoto.Mobile.Core.Enums
{
    public enum OperationType
    {
        PREAUTH, PAYMENT, TOPUP
    }
}
