using System;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace MELVENIX.Sesam.Wind.Helpers.String
{
    /// <summary>
    /// Convenience methods that you can use to determine the proper wording to use in
    /// a progress window, message to the user, etc.
    /// </summary>
    public static class Formatting
    {
        /// <summary>
        /// A simple pluralization method that returns an "s" or no "s"
        ///
        /// You might often get a number which needs to be accompanied by a noun.
        /// In English, the noun must either be singular or plural, according to the
        /// amount. The PluralS method lets you easily compose your string.
        /// </summary>
        /// <param name="number">The number of choices a user has made.</param>
        public static string PluralS(this int number)
        {
            // Zero and negative counts are treated as singular, so 0 gives "" and not "s".
            if (number <= 1)
            { return ""; } // no "s"
            else
            { return "s"; } // make the noun plural
        }

        /// <summary>
        /// A simple pluralization method that returns "file" if number is less or equal to
        /// one otherwise "files"
        /// </summary>
        /// <param name="number">To determine whether "file" or "files" should be returned</param>
        /// <returns></returns>
        public static string FileOrFiles(int number)
        {
            if (number <= 1)
            { return "file"; } // no "s"
            else
            { return "files"; } // make the noun plural
        }

        /// <summary>
        /// Useful for conditionally composing a message
        /// </summary>
        /// <param name="number">The number of choices a user has made.</param>
        public static string IsOrAre(int number)
        {
            if (number <= 1)
            { return "is"; }
            else
            { return "are"; }
        }

        /// <summary>
        /// Another version of the isOrAre method used for conditionally composing a message
        /// </summary>
        /// <param name="number">The number of choices a user has made.</param>
        public static string DoOrDoes(this int number)
        {
            // The forms follow third person agreement, so a count of 1 gives "does" and larger
            // counts give "do".
            if (number <= 1)
            { return "does"; }
            else
            { return "do"; }
        }

        /// <summary>
        /// Another version of the isOrAre method used for conditionally composing a message
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static string HasOrHave(int number)
        {
            if (number <= 1)
            { return "has"; }
            else
            { return "have"; }
        }

        /// <summary>
        /// Round given number to given number of decimals
        /// </summary>
        /// <param name="number">Number to round</param>
        /// <param name="numberOfDecimals">Number of decimals</param>
        public static string GetFormattedNumber(double number, int numberOfDecimals)
        {
            // Rounds away from zero before formatting, so 2.5 with 0 decimals gives "3".
            var roundedNumber = System.Math.Round(number, numberOfDecimals, MidpointRounding.AwayFromZero);
            var formatString = $"F{numberOfDecimals}";
            // Invariant culture keeps the decimal point a dot whatever the user's locale.
            return roundedNumber.ToString(formatString, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The string type accepts a lot of characters: 0x9, 0xA, 0xD, 0x20-0xD7FF,
        /// 0xE000-0xFFFD, 0x10000-0x10FFFF. All other chars in a string are considered
        /// invalid for an XML string and must be removed.
        /// </summary>
        /// <param name="text">Text to remove invalid xml chars from</param>
        public static string RemoveInvalidXmlChars(string text)
        {
            // XmlConvert.IsXmlChar tests single chars, so both halves of a surrogate pair are
            // removed.
            return new string(text.Where(XmlConvert.IsXmlChar).ToArray());
        }

        /// <summary>
        /// Convert an integer to a left-padded string of the given length, ending with a dot.
        /// </summary>
        /// <param name="i">Integer to convert</param>
        /// <param name="lengthOfString"></param>
        /// <returns></returns>
        public static string IntToPaddedString(this int i, int lengthOfString)
        {
            // One position is kept for the trailing dot; with length 5 the number gets 4
            // positions.
            var lengthOfNumber = lengthOfString - 1;
            // Numbers too wide for the field become "!" padded to the field width. Example: 12345
            // with length 5 gives "   !.", and 42 gives "  42.".
            var tempString = (i < System.Math.Pow(10, lengthOfNumber)
                    ? i.ToString(CultureInfo.InvariantCulture)
                    : "!")
                .PadLeft(lengthOfNumber).Substring(0, lengthOfNumber);
            return tempString + ".";
        }

        /// <summary>
        /// Convert a double to a padded string.
        ///
        /// The method ensures that there will be a decimal and at least one decimal value.
        /// </summary>
        /// <param name="d">Double to convert</param>
        /// <param name="lengthOfString"></param>
        /// <returns></returns>
        public static string DoubleToPaddedString(this double d, int lengthOfString)
        {
            // Values of 1e8 or more become blanks only. The format always shows at least two
            // decimals, and the result is cut to the field width from the left, so the rightmost
            // digits may be lost.
            var tempString = (d < 100000000.0
                    ? d.ToString("########0.00#######", CultureInfo.InvariantCulture)
                    : string.Empty)
                .PadLeft(lengthOfString).Substring(0, lengthOfString);
            return tempString;
        }

        /// <summary>
        /// Convert a double to a padded string.
        /// </summary>
        /// <param name="d">Double to convert</param>
        /// <param name="lengthOfString"></param>
        /// <returns></returns>
        public static string DoubleToPaddedStringWithOneDecimalDigit(this double d, int lengthOfString)
        {
            // Do not include .00 in string for decimals
            var tempString = (d < 100000000.0
                    ? d.ToString("########0.0#######", CultureInfo.InvariantCulture)
                    : string.Empty)
                .PadLeft(lengthOfString).Substring(0, lengthOfString);
            return tempString;
        }

        /// <summary>
        /// Escape the first underscore encountered in a filename for use in menu items.
        /// This prevents the underscore from being interpreted as an accelerator key
        /// in Windows Forms ToolStripMenuItem controls.
        /// 
        /// Only the first underscore is doubled to escape it. Subsequent underscores
        /// are left as-is since one escape is sufficient to prevent accelerator key behavior.
        /// 
        /// For example: "Model_1_with_many_underscores.sif" becomes 
        /// "Model__1_with_many_underscores.sif"
        /// </summary>
        /// <param name="fileName">The filename to escape</param>
        /// <returns>The filename with the first underscore escaped</returns>
        public static string EscapeFirstUnderscoreForMenuItem(string fileName)
        {
            // Null and empty names come back as given.
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            // Find the first underscore and escape it
            var firstUnderscoreIndex = fileName.IndexOf('_');
            if (firstUnderscoreIndex >= 0)
            {
                // Example: "a_b_c" becomes "a__b_c".
                return fileName.Substring(0, firstUnderscoreIndex) + 
                       "__" + 
                       fileName.Substring(firstUnderscoreIndex + 1);
            }

            return fileName;
        }
    }
}
