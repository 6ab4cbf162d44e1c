/*
 * Normalises file paths and splits structure file names. GetLongPathIfNeeded collapses "\.\"
 * segments and adds the Windows extended-length prefix to long or forced paths.
 * GetStructureFilePrefix passes through two private wrappers to FilePrefixAndSuperelementNumber.
 * That method returns the text before the "_T" postfix and the all-digit number before a
 * case-insensitive ".FEM" extension, or two empty strings.
 */
using System.Text.RegularExpressions;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

internal static class FileUtils
{
    private const string DosDevicePathPrefix = @"\\?\";
        
    private const string TextAfterPrefixForStructureFiles = "_T";
        
    private const string FemFileExtension = ".FEM";
    private const int MaxNumberOfTries = 5;

    /// <summary>
    /// A null or empty path gives null. The "\.\" cleanup runs before the 200-character test, and a
    /// path that already has the prefix never gets it twice.
    /// </summary>
    public static string? GetLongPathIfNeeded(string path, bool forceLongPath = false)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        path = RemoveSlashDotSlashIfExists(path);

        if (!forceLongPath && path.Length <= 200)
        {
            return path;
        }

        if (path.StartsWith(DosDevicePathPrefix))
        {
            return path;
        }

        return DosDevicePathPrefix + path;
    }

    private static string RemoveSlashDotSlashIfExists(string path)
    {
        return path.Replace($"{Path.DirectorySeparatorChar}.{Path.DirectorySeparatorChar}", $"{Path.DirectorySeparatorChar}");
    }

    /// <summary>
    /// Returns the part of the filename in front of the structure file postfix, followed by an underscore, when the postfix is followed by a number and the FEM extension.
    /// </summary>
    public static string GetStructureFilePrefix(string completeFileName)
    {
        return StructureFilePrefix(completeFileName, TextAfterPrefixForStructureFiles, FemFileExtension);
    }

    private static string StructureFilePrefix(string completeFileName, string postFix, string extension)
    {
        return GetFilePrefixAndSuperelementNumber(completeFileName, postFix, extension).Item1;
    }

    private static (string, string) GetFilePrefixAndSuperelementNumber(string completeFileName, string postFix, string extension)
    {
        return FilePrefixAndSuperelementNumber(completeFileName, postFix, extension);
    }
        
    /// <summary>
    /// Example: "Jacket_T12.FEM" gives ("Jacket_", "12"), while "Jacket_TA.FEM" gives empty strings
    /// because "A" is not digits.
    /// </summary>
    public static (string, string) FilePrefixAndSuperelementNumber(string filename, string postFix, string extension)
    {
        if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(postFix) || string.IsNullOrEmpty(extension))
        {
            return (string.Empty, string.Empty);
        }

        extension = extension.Replace(".", "");
        // The lookahead keeps the postfix, number and extension out of group 0, while group 1
        // still captures the lazy text between the postfix and the extension.
        var regex = new Regex(@".*(?=" + postFix + @"(.+?)\.(?i)" + extension + ")");
        var match = regex.Match(filename);
        // Without a match group 1 is empty and fails the digit test.
        if (match.Groups.Count <= 1 || !IsNumber(match.Groups[1].Value))
        {
            return (string.Empty, string.Empty);
        }

        return (match.Groups[0].Value + "_", match.Groups[1].Value);
    }

    private static bool IsNumber(string number)
    {
        var regex = new Regex(@"^[0-9]+$");
        return regex.Match(number).Success;
    }
}
