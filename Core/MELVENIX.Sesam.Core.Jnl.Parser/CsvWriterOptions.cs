/*
 * Holds process-wide CSV output settings in static mutable properties: whether CSV is written, the
 * separator character and the culture used for formatting. SetWriteToCsv turns a text option into
 * the WriteToCsv flag, and ValidateSeparator checks a character against a fixed set of allowed
 * separators. Neither method assigns CsvSeparator, so a caller should validate a separator before
 * storing it there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MELVENIX.Sesam.Core.Jnl.Parser
{
    public static class CsvWriterOptions
    {
        public const char DefaultSeparatorCharacter = ';';
        public const bool DefaultWriteToCsvBoolean = true;
        public const string DefaultWriteToCsvString = "ON";
        public const string DefaultWriteToCsvOffString = "OFF";
        public static bool WriteToCsv { get; set; } = true;
        public static char CsvSeparator { get; set; } = DefaultSeparatorCharacter;
        public static System.Globalization.CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;
        /// <summary>
        /// A HashSet gives a direct membership test for ValidateSeparator, and it is exposed only
        /// as a read-only collection.
        /// </summary>
        public static readonly IReadOnlyCollection<char> AllowedSeparators = new HashSet<char>
        {
            ';', ',', '\t', '|', ' '
        };

        public static void SetWriteToCsv(string option)
        {
            // A null or empty option counts as ON, and matching ignores case, so "on" and "On"
            // also enable writing.
            if (string.IsNullOrEmpty(option) || option.Equals(DefaultWriteToCsvString, StringComparison.OrdinalIgnoreCase))
            {
                WriteToCsv = true;
                return;
            }
            else if (option.Equals(DefaultWriteToCsvOffString, StringComparison.OrdinalIgnoreCase))
            {
                WriteToCsv = false;
                return;
            }

            // Any other text, for example "YES", is rejected rather than ignored.
            throw new ArgumentException($"Unsupported option for WRITE-TO-CSV: " + option);
        }

        public static void ValidateSeparator(char separator)
        {
            if (!AllowedSeparators.Contains(separator))
            {
                throw new ArgumentException($"The separator '{separator}' is not supported. Allowed separators are: ';', ',', '\\t', '|', ' '.", nameof(separator));
            }
        }

    }
}
