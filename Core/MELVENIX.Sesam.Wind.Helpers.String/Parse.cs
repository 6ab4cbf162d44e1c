using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using MELVENIX.Sesam.Wind.Helpers.Extensions;

namespace MELVENIX.Sesam.Wind.Helpers.String
{
    public static class Parse
    {
        /// <summary>
        /// Converts a string of comma-separated integers to a list of integers.
        /// </summary>
        /// <param name="input">String with comma-separated integers</param>
        /// <returns>List of integers</returns>
        public static List<int> GetIntegersFromCommaSeparatedString(string input)
        {
            var returnValue = new List<int>();

            if (string.IsNullOrWhiteSpace(input))
            {
                return returnValue;
            }

            // Parts that are blank or not integers are skipped silently, so "1, x,,3" gives [1,
            // 3].
            var parts = input.Split(',')
                .Select(s => s.Trim())
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .ToArray();

            foreach (var part in parts)
            {
                if (int.TryParse(part, out var number))
                {
                    returnValue.Add(number);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Creates a comma-separated string from a collection of integers.
        /// </summary>
        /// <param name="integers">Collection of integers to convert to comma-separated string</param>
        /// <returns>Comma-separated string of integers, or empty string if collection is null or empty</returns>
        public static string CreateCommaSeparatedStringFromIntegers(IEnumerable<int> integers)
        {
            // Any null or empty collection yields an empty string.
            if (integers == null || !integers.Any())
            {
                return string.Empty;
            }

            return string.Join(",", integers);
        }

        /// <summary>
        /// Converts a string to a vector :(x, y, z)
        /// </summary>
        public static (double x, double y, double z) ConvertFromStringToVector(string input)
        {
            try
            {
                if (input != null)
                {
                    // Spaces are removed first, so the split effectively runs on commas alone.
                    input = input.Replace(" ", string.Empty);

                    //Remove brackets
                    input = Regex.Replace(input, @"\(|\)", string.Empty);

                    //Split on comma or space
                    var element = Regex.Split(input, " |,|, ");
                    // Anything other than three components, or any part that fails to parse, gives
                    // the origin.
                    if (element.Length != 3)
                    {
                        return (0, 0, 0);
                    }

                    var wLocX = Convert.ToDouble(element[0], CultureInfo.InvariantCulture);
                    var wLocY = Convert.ToDouble(element[1], CultureInfo.InvariantCulture);
                    var wLocZ = Convert.ToDouble(element[2], CultureInfo.InvariantCulture);

                    return (wLocX, wLocY, wLocZ);
                }

                return (0, 0, 0);
            }
            catch (Exception)
            {
                return (0, 0, 0);
            }
        }

        /// <summary>
        /// Extract a string from some other string between first and second string
        /// </summary>
        /// <param name="inputString"></param>
        /// <param name="firstString"></param>
        /// <param name="secondString"></param>
        /// <returns></returns>
        public static string Between(string inputString, string firstString, string secondString)
        {
            try
            {
                // A missing first marker returns empty. The second marker is searched for only
                // after the first; if it is missing there, the length is negative and the catch
                // then returns empty.
                var indexA = inputString.IndexOf(firstString, StringComparison.Ordinal);
                if (indexA < 0)
                {
                    return string.Empty;
                }

                var posA = indexA + firstString.Length;
                var posB = inputString.IndexOf(secondString, posA, StringComparison.Ordinal);

                return inputString.Substring(posA, posB - posA);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Get first line from a string
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string FirstLineOfString(string text)
        {
            try
            {
                return string.IsNullOrEmpty(text)
                    ? string.Empty
                    : text.Split(Environment.NewLine.Last(), StringSplitOptions.None).First().Replace("\r", string.Empty)
                        .Trim(' ');
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Find first nLong substring of only digits.
        /// Return selected substring.
        /// </summary>
        /// <returns></returns>
        public static string FindFirstNLongSubStringOfOnlyDigits(int n, string inputString)
        {
            try
            {
                // Substring throws once the window runs past the end, and the catch then returns
                // null. That also ends the search if an earlier match is found only near the end.
                return inputString
                    .Select((c, i) => inputString.Substring(i, n))
                    .SkipWhile(substring => !substring.IsDigitsOnly())
                    .FirstOrDefault();
            }
            catch (Exception)
            {
                // No such substring could be found
            }

            return null;
        }

        /// <summary>
        /// Find second nLong substring of only digits.
        /// Return selected substring.
        /// </summary>
        /// <returns></returns>
        public static string FindSecondNLongSubStringOfOnlyDigits(int n, string inputString)
        {
            try
            {
                // The second match may overlap the first, e.g. in "12345" with n = 3 it returns
                // "234".
                return inputString
                    .Select((c, i) => inputString.Substring(i, n))
                    .SkipWhile(substring => !substring.IsDigitsOnly())
                    .Skip(1)
                    .FirstOrDefault(substring => substring.IsDigitsOnly());
            }
            catch (Exception)
            {
                // No such substring could be found
            }

            return null;
        }

        public static List<int> ConvertToIntList(string stringWithIntegers, char separator = ',')
        {
            if (stringWithIntegers is null)
            {
                return null;
            }

            // Unlike GetIntegersFromCommaSeparatedString, a non-numeric entry throws here.
            return stringWithIntegers
                .Split(separator, StringSplitOptions.RemoveEmptyEntries |
                                  StringSplitOptions.TrimEntries)
                .Select(x => Convert.ToInt32(x)).ToList();
        }

        /// <summary>
        /// Washes the version string to make it compatible for assembly version comparison.
        /// 
        /// It removes any leading zeros in each part of the version number and ensures that
        /// the version string has a maximum of four parts.
        /// 
        /// If the version string is null or empty, it returns "0.0.0.0".
        /// 
        /// If the version string contains more than four parts, it truncates the version number
        /// to four parts.
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static string WashVersionString(string version)
        {
            try
            {
                // Replace all '-' with '.', this makes the version string compatible with the assembly version
                version = version?.Replace("-", ".");

                // Remove any leading zeros in each part of the version number e.g. in a version number like "1.05.30" becomes "1.5.30"
                version = version?.Split('.')
                    .Select(s => new string(s.TakeWhile(char.IsDigit).ToArray()))
                    .Select((s, _) => s.Length <= 1 ? s : (s.TrimStart('0').Length == 0 ? "0" : s.TrimStart('0')))
                    .Where(s => !string.IsNullOrEmpty(s)).Take(4).Aggregate((a, b) => a + "." + b);
                
                return version ?? "0.0.0.0";
            }
            catch
            {
                return "0.0.0.0";
            }
        }
    }
}
