using System;
using System.IO;
using System.Linq;
using static MELVENIX.One.Licensing.Thales.LicenseLogger;

namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// Both helpers turn a missing path or any exception into a neutral result ("" or false) instead of
/// throwing.
/// </summary>
public static class FileUtils
{
    /// <summary>
    /// Gets the path of the newest file in the specified folder (by LastWriteTime) that matches the search pattern.
    /// </summary>
    /// <param name="folder">Directory to search.</param>
    /// <param name="pattern">Search pattern.</param>
    /// <returns>Full path of the newest matching file, or empty string if none found.</returns>
    public static string GetNewestFile(string folder, string pattern)
    {
        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            return "";
        try
        {
            // Sorts by local last-write time. Ties keep directory order, so which file wins among
            // equal times is not fixed.
            return Directory.GetFiles(folder, pattern)
                .OrderByDescending(File.GetLastWriteTime)
                .FirstOrDefault() ?? "";
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so "" can mean no match or a failure.
            Log.Error(ex, "Failed to get newest file in folder {folder} with pattern {pattern}", folder, pattern);
            return "";
        }
    }

    /// <summary>
    /// Checks whether the specified file was last updated on or after the given number of hours ago.
    /// </summary>
    /// <param name="filePath">Absolute path to the file.</param>
    /// <param name="hours">Threshold in hours.</param>
    /// <returns>True if file last write time is at least <paramref name="hours"/> hours ago (or further in the past); false otherwise.</returns>
    public static bool HasFileNotBeenUpdatedWithinHours(string filePath, double hours)
    {
        // A missing file counts as not stale, so callers cannot tell it apart from a fresh file.
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            return false;
        try
        {
            var lastWriteUtc = File.GetLastWriteTimeUtc(filePath);
            var age = DateTime.UtcNow - lastWriteUtc;
            // The boundary counts as stale. With hours set to 24, a file written exactly 24 hours
            // ago returns true, and a file with a future timestamp returns false.
            return age.TotalHours >= hours;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to check file update time for {filePath}", filePath);
            return false;
        }
    }
}
