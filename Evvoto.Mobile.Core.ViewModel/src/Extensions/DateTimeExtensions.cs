using System;
using System.Globalization;
using I18NPortable;

namespace Evvoto.Mobile.Core.ViewModel.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Month and year in the app's current language, e.g. "March 2024".
        /// </summary>
        public static string ToMonthLocale(this DateTime date)
        {
            var locale = I18N.Current.Locale;
            var culture = string.IsNullOrEmpty(locale) ? CultureInfo.CurrentCulture : CultureInfo.GetCultureInfo(locale);

            return date.ToString("MMMM yyyy", culture);
        }
    }
}
