/*
 * Extension methods giving a date's full or abbreviated month name from the invariant culture, so
 * the names do not depend on the thread culture; Date uses the abbreviated form.
 */
using System;
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    internal static class DateTimeExtensions
    {
        public static string ToMonthName(this DateTime dateTime)
        {
            return CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(dateTime.Month);
        }

        public static string ToShortMonthName(this DateTime dateTime)
        {
            return CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(dateTime.Month);
        }
    }
}
