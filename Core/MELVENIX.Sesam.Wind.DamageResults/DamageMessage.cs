/*
 * Builds user-facing notices about folders or cases without results and collects them, without
 * duplicates, into a ConcurrentBag. The bag is created on demand through the ref parameter.
 */
using System.Collections.Concurrent;
using System.Linq;

namespace MELVENIX.Sesam.Wind.DamageResults;

public static class DamageMessage
{
    /// <summary>
    /// Public so other code can recognise messages about a folder with no results by their leading
    /// text.
    /// </summary>
    public const string FwFolderMessagePrefix = "No results found in";

    public static void AddFwFolderNoResultsFoundMessage(string folderName, ref ConcurrentBag<string>? messages)
    {
        AddMessage($"{FwFolderMessagePrefix} {folderName}", ref messages);
    }

    public static void AddDlcFolderNoResultsFoundMessage(string dlcName, string dlcId, ref ConcurrentBag<string>? messages)
    {
        // The case is named as name and id joined by a hyphen, so "A" and "7" give 'A-7' in the
        // message.
        AddDlcFolderNoResultsFoundMessage($"{dlcName}-{dlcId}", ref messages);
    }

    private static void AddDlcFolderNoResultsFoundMessage(string folderName, ref ConcurrentBag<string>? messages)
    {
        AddMessage($"This case has no results and is not included in the report: '{folderName}'.", ref messages);
    }

    public static void AddMessage(string message, ref ConcurrentBag<string>? messages)
    {
        // Creates the bag when the caller passed null, and the ref hands it back to the caller's
        // variable.
        messages ??= new ConcurrentBag<string>();

        // The LINQ Contains call scans the whole bag, so identical texts are stored only once.
        if (!messages.Contains(message))
        {
            messages.Add(message);
        }
    }
}
