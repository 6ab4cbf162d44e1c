/*
 * Reads every file matching *.log* in a folder on a worker thread and keeps the lines that hold
 * any keyword. It builds a text report with a header line per file, plus a distinct,
 * case-insensitive list of feature names taken from those lines. AnalyzeAsync sets IsLoading
 * around the work and publishes the names before the report.
 */
using System.Reactive;
using System.Text.RegularExpressions;
using ReactiveUI;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

/// <summary>
/// Reads the licensing log files of a folder and reports the lines that matter for a licence
/// problem: errors and warnings, the features checked, registration tokens and expiries. The
/// dialog highlights the feature names it found.
/// </summary>
public partial class LogAnalysisDialogViewModel : ViewModelBase
{
    /// <summary>
    /// Matched as substrings ignoring case, so "warn" also catches "WARNING" and "fail" catches
    /// "failed".
    /// </summary>
    private static readonly string[] Keywords = ["error", "warn", "fail", "feature", "Registration token", "expired"];
    private string _report = "";
    private List<string> _featureNames = [];
    private bool _isLoading;

    public LogAnalysisDialogViewModel()
    {
        CloseCommand = ReactiveCommand.Create(() => { });
    }

    public ReactiveCommand<Unit, Unit> CloseCommand { get; }

    public string Report
    {
        get => _report;
        private set { _report = value; OnPropertyChanged(nameof(Report)); }
    }

    public List<string> FeatureNames
    {
        get => _featureNames;
        private set { _featureNames = value; OnPropertyChanged(nameof(FeatureNames)); }
    }

    public bool IsLoading
    {
        get => _isLoading;
        private set { _isLoading = value; OnPropertyChanged(nameof(IsLoading)); }
    }

    /// <summary>
    /// Captures the word after "feature", allowing an optional : or = and a quote. "feature:
    /// Pro_X-2" gives "Pro_X-2", and "feature='a.b'" gives "a.b".
    /// </summary>
    [GeneratedRegex(@"\bfeature\s*[:=]?\s*'?""?([A-Za-z0-9_.\-]+)", RegexOptions.IgnoreCase)]
    private static partial Regex FeatureNamePattern();

    public async Task AnalyzeAsync(string logDirectory)
    {
        IsLoading = true;
        try
        {
            // The files are read off the calling thread, and the properties are set only after the
            // await returns.
            var (report, featureNames) = await Task.Run(() => Analyze(logDirectory));
            FeatureNames = featureNames;
            Report = report;
        }
        finally
        {
            IsLoading = false;
        }
    }

    private static (string Report, List<string> FeatureNames) Analyze(string logDirectory)
    {
        if (string.IsNullOrEmpty(logDirectory) || !Directory.Exists(logDirectory))
        {
            return ($"Log folder '{logDirectory}' not found.", []);
        }

        var report = new StringBuilder();
        var featureNames = new List<string>();
        foreach (var file in Directory.GetFiles(logDirectory, "*.log*").Order())
        {
            // ToList drains the lazy reader, which closes each file before the next one is opened.
            var lines = ReadShared(file).Where(line => Keywords.Any(k => line.Contains(k, StringComparison.OrdinalIgnoreCase))).ToList();
            report.AppendLine($"== {Path.GetFileName(file)}: {lines.Count} line(s)");
            foreach (var line in lines)
            {
                report.AppendLine(line);
                // A line like "feature not found" would capture "not", so that word is dropped.
                featureNames.AddRange(FeatureNamePattern().Matches(line).Select(m => m.Groups[1].Value).Where(n => !n.Equals("not", StringComparison.OrdinalIgnoreCase)));
            }
        }

        // Each file adds a header line, so an empty report means the folder held no matching
        // files.
        return (report.Length == 0 ? $"No log files in '{logDirectory}'." : report.ToString(), featureNames.Distinct(StringComparer.OrdinalIgnoreCase).ToList());
    }

    // The licence manager may still be writing the file.
    private static IEnumerable<string> ReadShared(string file)
    {
        using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        while (reader.ReadLine() is { } line)
        {
            yield return line;
        }
    }
}
