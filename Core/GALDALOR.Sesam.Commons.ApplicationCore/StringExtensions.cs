using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// Additional methods for the System.String source.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Format with language-culture setting that is always invariant.
        /// </summary>
        /// <param name="format">The fromat string to be formatted</param>
        /// <param name="args">An array of objects to write using format.</param>
        /// <returns>
        /// A copy of format in which the format items have been replaced by the string
        /// representations of the corresponding objects in args.
        /// </returns>
        public static string FormatInvariant(string format, params object[] args)
        {
            // Not an extension method, so it is called as StringExtensions.FormatInvariant.
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// Checks if the specified string is null, empty or whitespace.
        /// </summary>
        /// <param name="value">The string.</param>
        /// <returns>
        /// true if the specified string is null or empty or whitespace; otherwise, false.
        /// </returns>
        public static bool IsNullOrEmptyOrBlank(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }

            // Trim removes all Unicode whitespace, so a string of only spaces, tabs or line breaks
            // counts as blank.
            return value.Trim().Length == 0;
        }

        /// <summary>
        /// Trims whitespaces from string at start and end, and in each line, but preserves line breaks
        /// </summary>
        /// <param name="text">The text to be cleaned</param>
        /// <returns>The cleaned text</returns>
        public static string TrimWhitespace(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                // Whitespace-only or null input returns null, not an empty string.
                return null;
            }

            var trimmed = text.Trim();
            var builder = new StringBuilder();
            // Splits on '\n' only. The per-line Trim removes any '\r', and AppendLine writes
            // Environment.NewLine, so "a \r\n b" becomes "a", a newline and "b". Blank interior
            // lines are kept.
            foreach (string line in trimmed.Split('\n'))
            {
                if (builder.Length > 0)
                {
                    builder.AppendLine();
                }
                builder.Append(line.Trim());
            }

            return builder.ToString();
        }

        /// <summary>
        /// Formats a stop-watch elapsed time to a string corresponding to the most granular unit of measurement from either 'ms' (milliseconds) or
        /// 's' (seconds)
        /// </summary>
        /// <param name="watch">The stop-watch in question</param>
        /// <returns>A string representation of the stop-watch time elapsed</returns>
        public static string ToNiceString(this Stopwatch watch)
        {
            var milliSeconds = watch.ElapsedMilliseconds;
            // Below 2000 ms the result is whole milliseconds. From 2000 ms it is seconds with one
            // decimal, so 2549 ms gives "2.5 s".
            if (milliSeconds < 2000)
            {
                return milliSeconds + @" ms";
            }
            return ((milliSeconds * 0.001).ToString("0.0", CultureInfo.InvariantCulture)) + @" s";
        }

        /// <summary>
        /// Formats a file size in bytes to a string corresponding to the most granular unit of measurement from either 'bytes'
        /// or 'kB' (Kilobytes) or 'MB' (Megabytes) or 'GB' (Gigabytes).
        /// </summary>
        /// <param name="numberOfBytes">The unit size in bytes</param>
        /// <returns>A string representation of the unit size</returns>
        public static string ToNiceSizeString(this long numberOfBytes)
        {
            // Switches to kB at 2048 bytes, giving "2.0 kB", but to MB exactly at 1048576 and GB
            // exactly at 1073741824, both giving "1.0". Negative values always print as bytes.
            if (numberOfBytes < 2048)
            {
                return numberOfBytes + @" bytes";
            }
            if (numberOfBytes < 1048576)
            {
                return String.Format(CultureInfo.InvariantCulture, "{0:0.0} kB", numberOfBytes / 1024.0);
            }
            if (numberOfBytes < 1073741824)
            {
                return String.Format(CultureInfo.InvariantCulture, "{0:0.0} MB", numberOfBytes / (1024.0 * 1024.0));
            }
            return String.Format(CultureInfo.InvariantCulture, "{0:0.0} GB", numberOfBytes / (1024.0 * 1024.0 * 1024.0));
        }

        public static string ItemsToString(this IEnumerable  items, string format = null,
            IFormatProvider formatProvider = null, string separator = ", ")
        {
            if (items == null)
            {
                return null;
            }
            var sb = new StringBuilder();
            // Format "F2" becomes "{0:F2}" for each item. A null provider means the current
            // culture.
            var itemFormat = string.IsNullOrEmpty(format) ? "{0}" : "{0:" + format + "}";
            foreach (var item in items)
            {
                // The separator test uses the builder length, so leading items that format to
                // empty add no separator: {"", "a"} gives "a".
                if (sb.Length > 0)
                {
                    sb.Append(separator);
                }
                sb.Append(string.Format(formatProvider, itemFormat, item));
            }
            return sb.ToString();
        }
    }
}
