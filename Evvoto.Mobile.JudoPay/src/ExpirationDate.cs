/*
 * Holds an immutable card expiry month and year and formats them as "MM/year".
 */
namespace Evvoto.Mobile.JudoPay
{
    public class ExpirationDate
    {
        public int Month { get; }
        public int Year { get; }

        public ExpirationDate(int month, int year)
        {
            Month = month;
            Year = year;
        }

        public override string ToString()
        {
            // Months below 10 gain a leading zero, so (3, 25) prints "03/25".
            if (Month < 10)
            {
                return $"0{Month}/{Year}";
            }

            return $"{Month}/{Year}";
        }
    }
}
