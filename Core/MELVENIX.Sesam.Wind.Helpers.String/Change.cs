using System;
using System.Linq;
using System.Text;

namespace MELVENIX.Sesam.Wind.Helpers.String
{
    /// <summary>
    /// String rewriting helpers that return a fallback value instead of throwing.
    /// </summary>
    public static class Change
    {
        /// <summary>
        /// This method removes all special characters that are not allowed for
        /// the .NET Framework from a string and returns it.
        ///
        /// Filter result: A-Za-z0-9-_ will be allowed
        /// </summary>
        /// <param name="name">String that should be filtered.</param>
        public static string RemoveSpecialCharacterForFramework(this string name)
        {
            // A null name makes the loop throw, and the catch turns that into an empty string.
            StringBuilder returnValue;
            string nameToConvert;

            try
            {
                returnValue = new StringBuilder();
                nameToConvert = name;

                foreach (char c in nameToConvert)
                {
                    // Only ASCII letters and digits pass; accented and other non-ASCII letters are
                    // dropped.
                    if ((c >= '0' && c <= '9') || // 0 to 9
                        (c >= 'A' && c <= 'Z') || // A to Z

// ReSharper disable ComplexConditionExpression
                        (c >= 'a' && c <= 'z') || // a to z
// ReSharper restore ComplexConditionExpression
                        (c == '-' || c == '_')) // Special character
                    {
                        // Append allowed character
                        returnValue.Append(c);
                    }
                }

                nameToConvert = returnValue.ToString();
            }
            catch (Exception)
            {
                nameToConvert = string.Empty;
            }

            return nameToConvert;
        }

        /// <summary>
        /// Replace the last occurrence of a string in a string with another string
        /// </summary>
        /// <param name="source">the source</param>
        /// <param name="find">is the string you want to replace</param>
        /// <param name="replace">is the string you want to replace it with</param>
        /// <returns></returns>
        public static string ReplaceLastOccurrence(string source, string find, string replace)
        {
            try
            {
                // When find is absent, place is -1 and Remove throws, so the catch returns the
                // source unchanged.
                var place = source.LastIndexOf(find, StringComparison.Ordinal);
                return source.Remove(place, find.Length).Insert(place, replace);
            }
            catch
            {
                return source;
            }
        }

        /// <summary>
        /// Encodes or decodes a string using the ROT13 algorithm.
        /// </summary>
        /// <param name="input">Input string</param>
        /// <returns>Encoded or decoded string</returns>
        public static string Rot13(this string input)
        {
            try
            {
                // Letters outside ASCII A-Z and a-z pass through unchanged. Applying the method
                // twice restores the input, e.g. "Abc" becomes "Nop" and then "Abc" again.
                return string.IsNullOrEmpty(input)
                    ? input
                    : new string(input.ToCharArray().Select(s =>
                            (char)(s >= 'a' && s <= 'z' ?
                                (s + 13 > 'z' ? s - 13 : s + 13) :
                                (s >= 'A' && s <= 'Z' ?
                                    (s + 13 > 'Z' ? (s - 13) : s + 13) :
                                    s))
                        ).ToArray())
                    ;
            }
            catch
            {
                return input;
            }
        }
    }
}
