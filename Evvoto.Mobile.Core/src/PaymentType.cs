/*
 * Names payment kinds; the members after Free reuse earlier members' values rather than adding new
 * ones.
 */
namespace Evvoto.Mobile.Core
{
    public enum PaymentType
    {
        Card,
        Points,
        Balance,
        CostCode,
        Free,
        /// <summary>
        /// Each alias equals its target, so POINTS == Points and Cashless == BALANCE == Balance.
        /// </summary>
        POINTS = Points,
        BALANCE = Balance,
        COSTCENTRE = CostCode,
        Cashless = Balance
    }
}
