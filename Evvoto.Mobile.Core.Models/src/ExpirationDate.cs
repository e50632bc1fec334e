/*
 * Immutable month and year pair, formatted with a slash.
 */
namespace Evvoto.Mobile.Core.Models
{
    public class ExpirationDate
    {
        public int Month { get; }
        public int Year{ get; }

        public ExpirationDate(int month, int year)
        {
            Month = month;
            Year = year;
        }

        public override string ToString()
        {
            // One-digit months are padded, so month 3, year 27 gives 03/27, and month 11 gives
            // 11/27.
            if (Month < 10)
                return string.Format("0{0}/{1}", Month, Year);
            
            return string.Format("{0}/{1}", Month, Year);
        }
    }
}
