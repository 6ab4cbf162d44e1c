using System.Text.RegularExpressions;

namespace MELVENIX.SesamX.SesamWorkflows.Utilities;

/// <summary>
/// Provides utility methods for working with strings.
/// </summary>
internal static class StringUtilities
{
    /// <summary>
    /// Creates an identifier based on the given input string.
    /// </summary>
    /// <param name="inputString">The input string used to create the identifier.</param>
    /// <returns>The generated identifier.</returns>
    public static string CreateIdentifier(string inputString)
    {
        // Check if the input string is null or empty
        if (string.IsNullOrEmpty(inputString))
        {
            // Null or empty input maps to "_" so that callers always receive a non-empty
            // identifier.
            return "_";
        }

        // Replace invalid characters with an empty string
        var filteredString = Regex.Replace(inputString, @"[^a-zA-Z0-9_]", string.Empty);

        // Input made only of removed characters, such as "-- !", also maps to "_".
        if (filteredString.Length == 0)
        {
            return "_";
        }

        // Prefix with "_" if the filtered string starts with a digit
        if (char.IsDigit(filteredString[0]))
        {
            // A leading digit is prefixed so the result cannot begin with a number. For example
            // "3D model" becomes "_3Dmodel".
            filteredString = "_" + filteredString;
        }

        return filteredString;
    }
}
