/*
 * Names operation kinds; TOPUP and TopUp are distinct members with different underlying values,
 * not aliases.
 */
namespace Evvoto.Mobile.Core.Enums
{
    public enum OperationType
    {
        PREAUTH, PAYMENT, TOPUP, PreAuthorization, PaymentMethod, TopUp, PAYMENT_AS_HOP
    }
}
