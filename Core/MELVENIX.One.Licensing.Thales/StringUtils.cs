using System.Text.RegularExpressions;

namespace MELVENIX.One.Licensing.Thales;

public static class StringUtils
{
    /// <summary>
    /// Replaces a leading "~" with the user's home directory, so configured paths such as
    /// "~/Licensing/licence.log" work on every platform.
    /// </summary>
    public static string ExpandHomeDirectory(this string path)
    {
        if (string.IsNullOrEmpty(path) || path[0] != '~' || (path.Length > 1 && path[1] != '/' && path[1] != '\\'))
        {
            return path;
        }

        return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + path[1..];
    }

    /// <summary>
    /// Sentinel accepts letters, digits, '_', '-' and '.' in identity, sharing-id and usage-data
    /// strings; every other character is replaced.
    /// </summary>
    public static string ReplaceUnsupportedThalesCharacters(this string text, string replacement) =>
        Regex.Replace(text ?? "", "[^A-Za-z0-9_.-]", replacement);

    /// <summary>
    /// Entitlement IDs are GUIDs.
    /// </summary>
    public static bool IsValidEntitlementId(string entitlementId) => Guid.TryParse(entitlementId, out _);
}
