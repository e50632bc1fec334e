/*
 * Three periods; default(TimePeriod) is OneMonth, the first member.
 */
namespace Evvoto.Mobile.Core
{
    public enum TimePeriod
    {
        OneMonth, ThreeMonths, OneYear
    }
}
