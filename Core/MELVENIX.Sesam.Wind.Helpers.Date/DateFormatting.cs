using System;
using System.Globalization;

namespace MELVENIX.Sesam.Wind.Helpers.Date
{
    public static class DateFormatting
    {
        public static string GetSortableFormattedDateWithTime()
        {
            return GetSortableFormattedDateWithTime(DateTime.Now);
        }

        public static string GetSortableFormattedDateWithTime(DateTime date)
        {
            // Zero-padded and ordered from year down to second, so the strings sort in time order,
            // for example 20240101_093005.
            return date.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///     Obsolete: Seems to be using a culture dependent way of formatting dates. Found to cause bugs and unwanted
        ///     formatting/sorting of data.
        ///     Consider using GetSortableFormattedDateWithTime instead
        /// </summary>
        public static string GetFormattedDateWithTime(DateTime date)
        {
            // Both parts follow the current culture, so the result differs from machine to
            // machine.
            var dateFormatted = date.ToShortDateString();
            var timeFormatted = date.ToLongTimeString();

            return dateFormatted + " " + timeFormatted;
        }
            
        /// <summary>
        ///     Prefer this over other formats if the format can be of some use to the end user.
        /// </summary>
        public static string GetFormattedInvariantDayAndTime(DateTime date)
        {
            // Month names are in English because the invariant culture is used.
            return FormattableString.Invariant($"{date:dd MMMM yyyy HH:mm}");
        }
    }
}
