/*
 * Converts a UTC time to local time and formats local times as zero-padded 24-hour text.
 */
using System;

namespace MELVENIX.Sesam.Wind.Helpers.Date
{
    public static class TimeZone
    {

        public static DateTime GetLocalTime(DateTime time, bool timeIsUtc)
        {
            if (!timeIsUtc)
            {
                return time;
            }
            // SpecifyKind marks the value as UTC whatever Kind it had, so ToLocalTime always
            // converts it.
            var specify = DateTime.SpecifyKind(time, DateTimeKind.Utc);
            return specify.ToLocalTime();
        }
        public static string GetLocalTimeAsString(DateTime localTime, bool timeOnly)
        {
            if (timeOnly)
            {
                return $"{localTime.Hour:D2}:{localTime.Minute:D2}";
            }

            return $"{localTime.Year:D4}-{localTime.Month:D2}-{localTime.Day:D2} {localTime.Hour:D2}:{localTime.Minute:D2}";
        }
    }
}
