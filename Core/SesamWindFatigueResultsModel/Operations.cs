using MELVENIX.Sesam.Wind.Helpers.Core;
using SesamWindFatigueResults;

namespace SesamWindFatigueResultsModel;

/// <summary>
/// Reading of a load case's results file (ApplicationsUsed.xml) and the processing-time summary of the
/// programs it lists.
/// </summary>
public static class Operations
{
    public const string ApplicationsUsedFileName = "ApplicationsUsed.xml";

    public static SesamWindFatigueResults.SesamWindFatigueResults GetDeserialized(string filePath)
        => XmlSerialization<SesamWindFatigueResults.SesamWindFatigueResults>.Deserialize(filePath);

    /// <summary>
    /// Reads the results file of the folder into <paramref name="results"/> and returns the summary of
    /// its programs; a folder without the file gives an empty text.
    /// </summary>
    public static string GetProcessingTimeSummary(string folder, ref SesamWindFatigueResults.SesamWindFatigueResults results, bool includeErrorMessage)
    {
        results = GetDeserialized(Path.Combine(folder, ApplicationsUsedFileName));
        if (results?.ApplicationsUsed == null)
        {
            return string.Empty;
        }

        var summary = GetProcessingTimeSummary(results.ApplicationsUsed);
        if (includeErrorMessage)
        {
            foreach (var application in results.ApplicationsUsed.Where(a => !string.IsNullOrEmpty(a.ErrorMessage)))
            {
                summary += $"{application.Name} error: {application.ErrorMessage}{Environment.NewLine}";
            }
        }

        return summary;
    }

    /// <summary>
    /// One line a program with its run time, then the total.
    /// </summary>
    public static string GetProcessingTimeSummary(SesamWindFatigueResultsApplication[] apps)
    {
        var builder = new StringBuilder();
        var total = TimeSpan.Zero;
        foreach (var application in apps ?? Array.Empty<SesamWindFatigueResultsApplication>())
        {
            var time = application.EndTime > application.StartTime ? application.EndTime - application.StartTime : TimeSpan.Zero;
            total += time;
            builder.AppendLine($"{application.Name}: {time:hh\\:mm\\:ss}{(application.CloudRun ? " (cloud)" : string.Empty)}");
        }

        builder.AppendLine($"Total: {total:hh\\:mm\\:ss}");
        return builder.ToString();
    }
}
