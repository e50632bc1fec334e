/*
 * Promotion periods, the same as TimePeriod with ThreeYears added last.
 */
namespace Evvoto.Mobile.Core
{
    public enum PromotionTimePeriod
    {
        OneMonth, ThreeMonths, OneYear, ThreeYears
    }
}
