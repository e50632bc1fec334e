/*
 * Holds the current display currency and formats prices with its symbol. Current starts as GBP,
 * and a WhenAnyValue subscription set up in the constructor keeps Symbol in step with Current from
 * then on. The Format overloads read Current directly: decimal, float and double prices get two
 * decimal places with group separators, and int prices get neither.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.Services
{
    public class CurrencyService : ReactiveObject, ICurrencyService
    {
        [Reactive]
        public Currency Current { get; set; }

        [Reactive]
        public char Symbol { get; set; }

        public CurrencyService()
        {
            // Current is set before the subscription, and WhenAnyValue emits the current value
            // when subscribed, so Symbol is already '£' when the constructor returns.
            this.Current = Currency.GBP;
            // Symbol is only changed here; a Currency value outside these three cases leaves the
            // previous symbol in place.
            this.WhenAnyValue(x => x.Current).Do(current =>
            {
                switch (current)
                {
                    case Currency.GBP:
                        this.Symbol = '£';
                        break;
                    case Currency.EUR:
                        this.Symbol = '€';
                        break;
                    case Currency.USD:
                        this.Symbol = '$';
                        break;
                }
            }).Subscribe();
        }

        public void Set(Currency newValue)
        {
            this.Current = newValue;
        }

        /// <summary>
        /// N2 uses the current culture's group and decimal separators; for example, 1234.5m under
        /// en-GB becomes "£1,234.50". Any currency not listed falls through to the GBP format.
        /// </summary>
        public string Format(decimal price)
        {
            switch (Current)
            {
                case Currency.EUR:
                    return string.Format("€{0:N2}", price);
                case Currency.USD:
                    return string.Format("${0:N2}", price);
                default:
                case Currency.GBP:
                    return string.Format("£{0:N2}", price);
            }
        }

        /// <summary>
        /// Same formats as the decimal overload; float rounding can show in the second decimal
        /// place for values that float can't represent exactly.
        /// </summary>
        public string Format(float price)
        {
            switch (Current)
            {
                case Currency.EUR:
                    return string.Format("€{0:N2}", price);
                case Currency.USD:
                    return string.Format("${0:N2}", price);
                default:
                case Currency.GBP:
                    return string.Format("£{0:N2}", price);
            }
        }

        public string Format(double price)
        {
            switch (Current)
            {
                case Currency.EUR:
                    return string.Format("€{0:N2}", price);
                case Currency.USD:
                    return string.Format("${0:N2}", price);
                default:
                case Currency.GBP:
                    return string.Format("£{0:N2}", price);
            }
        }

        /// <summary>
        /// Whole-number prices get no decimals or grouping, so 1234 becomes "£1234".
        /// </summary>
        public string Format(int price)
        {
            switch (Current)
            {
                case Currency.EUR:
                    return string.Format("€{0}", price);
                case Currency.USD:
                    return string.Format("${0}", price);
                default:
                case Currency.GBP:
                    return string.Format("£{0}", price);
            }
        }
    }
}
