namespace Evvoto.Mobile.Core
{
    public enum PaymentType
    {
        Card,
        Points,
        Balance,
        CostCode,
    }
}
