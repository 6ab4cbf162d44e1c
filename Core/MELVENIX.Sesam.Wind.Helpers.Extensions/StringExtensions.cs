/*
 * String helpers for replacing at a position or at the last match, case-insensitive matching,
 * truncation, a deterministic hash string, and extracting delimited parts or numeric suffixes. The
 * helpers work independently, except that IsOneOf builds on Is. ReplaceDigitsWithLetters can turn
 * the signed number text from GetStableHashCode into letters only.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace MELVENIX.Sesam.Wind.Helpers.Extensions
{
    public static class StringExtensions
    {
        public static string ReplaceLastOccurrenceInString(this string text, string find, string replaceWith)
        {
            // Ordinal search, so the match is exact and case-sensitive; "a.b.c" with "." replaced
            // by "_" gives "a.b_c", and with no match the text comes back unchanged.
            var index = text.LastIndexOf(find, System.StringComparison.Ordinal);
            return index < 0 ? text : text.Remove(index, find.Length).Insert(index, replaceWith);
        }

        public static bool IsDigitsOnly(this string str)
        {
            // Only ASCII 0 to 9 count, and an empty string returns true because All holds over no
            // characters.
            return str.All(c => c >= '0' && c <= '9');
        }

        public static bool Is(this string target, string value)
        {
            // Invariant culture ignoring case, so "Debug" matches "DEBUG".
            return string.Compare(target, value, System.StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public static bool IsOneOf(this string target, params string[] values)
        {
            return values.Any(value => target.Is(value));
        }

        /// <summary>
        /// Each value becomes text with the invariant culture before the case-insensitive
        /// comparison, so the string "5" matches the integer 5.
        /// </summary>
        public static bool IsOneOf<T>(this string target, params T[] values) where T: struct, System.IConvertible => 
            target.IsOneOf(values.Select(
                               v => v.ToString(System.Globalization.CultureInfo.InvariantCulture))
                          .ToArray());

        public static bool ContainsOneOf(this string target, params string[] values) =>
            values.Any(value => target.ToLower().Contains(value));

        public static string ReplaceAtIndex(this string text, int index, char replaceWith)
        {
            // index must lie inside the string, so an empty string always throws.
            if (index < 0)
                throw new System.ArgumentOutOfRangeException(nameof(index), "Index needs to be >=0");

            if (index > text.Length - 1)
                throw new System.ArgumentOutOfRangeException(nameof(index), "Index needs to be within length of string");

            var textBuilder = new System.Text.StringBuilder(text);
            textBuilder[index] = replaceWith;
            return textBuilder.ToString();
        }

        public static string ReplaceAtIndex(this string text, int index, int length, string replaceWith)
        {
            if (index < 0)
                throw new System.ArgumentOutOfRangeException(nameof(index), "Index needs to be >=0");

            if (index > text.Length - 1)
                throw new System.ArgumentOutOfRangeException(nameof(index), "Index needs to be within length of string");

            // Removal is clipped at the end of the string: "abcdef" with index 4, length 10 and
            // "X" removes two characters and gives "abcdX".
            var remLength = System.Math.Min(length, text.Length - index);
            return text.Remove(index, remLength).Insert(index, replaceWith);
        }

        public static string Truncate(this string value, int maxLength = 30)
        {
            const string trailing = "...";
            // Null or empty input comes back as is; a longer value keeps maxLength minus three
            // characters plus the dots, so "HelloWorld" with maxLength 8 gives "Hello...". A
            // maxLength below 3 with a longer value makes Substring throw.
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength - trailing.Length) + trailing;
        }

        public static string GetStableHashCode(this string inputString)
        {
            // Two accumulators take alternate characters, even positions into hash1 and odd
            // positions into hash2, each step multiplying by 33 through shift and add before the
            // XOR; int arithmetic wraps on overflow in an unchecked context.
            int hash1 = 1864;
            int hash2 = hash1;

            if (inputString == null)
            {
                // Null yields a fixed value built from the seeds alone, the same as an empty
                // string gives.
                return (hash1 + (hash2 * 1566083941)).ToString();
            }
            else
            {
                // Hashing stops at the first NUL character, so text after it does not change the
                // result.
                for (int i = 0; i < inputString.Length && inputString[i] != '\0'; i += 2)
                {
                    hash1 = ((hash1 << 5) + hash1) ^ inputString[i];
                    // For an odd-length string, the loop ends after the last character goes into
                    // hash1.
                    if (i == inputString.Length - 1 || inputString[i + 1] == '\0')
                        break;
                    hash2 = ((hash2 << 5) + hash2) ^ inputString[i + 1];
                }
            }

            // The result is the decimal text of a signed int and may start with a minus sign.
            return (hash1 + (hash2 * 1566083941)).ToString();
        }

        public static string ReplaceDigitsWithLetters(this string hashCode)
        {
            // Every digit and the minus sign map to a fixed letter, so the decimal text of a hash
            // becomes letters only.
            return hashCode.Replace("0", "E")
                .Replace("1", "S")
                .Replace("2", "I")
                .Replace("3", "A")
                .Replace("4", "R")
                .Replace("5", "T")
                .Replace("6", "O")
                .Replace("7", "L")
                .Replace("8", "C")
                .Replace("9", "D")
                .Replace("-", "U");
        }

        public static int? GetNumberAfterLastUnderscore(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return null;

            var index = str.LastIndexOf('_');
            if (index == -1)
                return null;

            // The text after the last underscore must parse as an int: "run_12" gives 12, while
            // "run_" or "a_b" give null.
            return int.TryParse(str.Substring(index + 1), out var number) ? number : null;
        }

        /// <summary>
        /// Removes the specified substring from the end of the string if it exists.
        /// </summary>
        /// <param name="str">The original string.</param>
        /// <param name="toRemove">The substring to remove from the end.</param>
        /// <returns>The modified string without the specified suffix.</returns>
        public static string RemoveFromEndOfString(this string str, string toRemove)
        {
            if (str == null) return null;

            // EndsWith(string) compares using the current culture.
            if (str.EndsWith(toRemove))
            {
                // For example, "file.txt" with ".txt" gives "file".
                return str[..^toRemove.Length];
            }
            return str;
        }

        public static string Sanitize(this string value)
        {
            char[] harmfulCharacters = { '<', '>', '&', '"', '\'', '/', '\\', '|', '*', ';' };

            // value must not be null; each listed character is dropped and the rest keep their
            // order.
            return new string(value.Where(c => !harmfulCharacters.Contains(c)).ToArray());
        }
        public static List<string> GetListOfStringsBetweenTwoCharsAndRemoveEmptyStrings(this string value, char deliminator)
        {
            var returnList = new List<string>();
            if (value == null)
            {
                return returnList;
            }

            // The pieces at odd positions after the split are the ones between a pair of
            // delimiters: "a 'x' b 'y'" split on the quote gives a, x, b, y and an empty piece,
            // and x and y are kept. An unclosed last delimiter still yields the text after it.
            returnList = value.Split(deliminator).Where((x, i) => (i % 2 != 0)).ToList();

            if (returnList.Count > 0)
            {
                returnList = returnList.Select(x => x.Trim()).ToList();
            }

            // Pieces are trimmed first, so pieces holding only spaces are removed too.
            return returnList.Where(x => !string.IsNullOrEmpty(x)).ToList();
        }

    }
}
