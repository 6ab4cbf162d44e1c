using System;

namespace MELVENIX.SesamX.SesamWorkflows.Utilities;

/// <summary>
/// Provides various utilities and extensions for string objects within the SesamX platform, including path relativization, data formatting, and string manipulation functions that support workspace operations and data presentation.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Returns the relative path of the current value based on the given workspace directory.
    /// </summary>
    /// <param name="value">The relative path to convert.</param>
    /// <param name="workspaceDir">The working directory to calculate the relative path.</param>
    /// <param name="getRelativePath">A function to calculate the relative path.</param>
    /// <returns>The relative path if the workspace directory is not empty; otherwise, the absolute path.</returns>
    public static string RelativePath(this string value, string workspaceDir, Func<string, string, string> getRelativePath)
    {
        // A null or empty workspace returns the value unchanged and never calls getRelativePath,
        // so the delegate may be null in that case.
        if (string.IsNullOrEmpty(workspaceDir)) return value;
        else return getRelativePath(value, workspaceDir);
    }
}
