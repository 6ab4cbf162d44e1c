using Serilog;
using Serilog.Core;

namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// Provides logging functionality for license operations.
/// </summary>
public static class LicenseLogger
{
    public const int DefaultLogRetentionDays = 10;
    public const int DefaultMaxLogFileCount = 10;
    public const int DefaultMaxLogFileSizeMb = 5;

    /// <summary>Number of days to retain log files (default: 10).</summary>
    public static int LogFileRetentionDays = DefaultLogRetentionDays;

    /// <summary>Maximum number of rotated log files to retain (default: 10).</summary>
    public static int MaxLogFileCount = DefaultMaxLogFileCount;

    /// <summary>Maximum size in MB of the active log file before rotation (default: 5).</summary>
    public static int MaxLogFileSizeMb = DefaultMaxLogFileSizeMb;

    /// <summary>
    /// When true, licensing logs go through the host application's Serilog stack.
    /// </summary>
    public static bool UseApplicationConfiguredLogging { get; set; } = true;

    /// <summary>
    /// The logger used for license operations.
    /// </summary>
    public static ILogger LicenseLog { get; set; } = new LoggerConfiguration().CreateLogger();

    /// <summary>
    /// Evaluated on every access, so toggling UseApplicationConfiguredLogging takes effect at once
    /// without caching a logger.
    /// </summary>
    public static ILogger Log => UseApplicationConfiguredLogging ? Serilog.Log.Logger : LicenseLog;

    /// <summary>
    /// Rotates the log file if it exceeds maxFileSizeMb (default 5 MB)
    /// </summary>
    public static void RotateLogFile(string logFilePath, int maxFileSizeMb = DefaultMaxLogFileSizeMb, int retentionDays = DefaultLogRetentionDays)
    {
        if (string.IsNullOrWhiteSpace(logFilePath))
            return;

        try
        {
            var fileInfo = new FileInfo(logFilePath);
            // Rotation happens only at or above the limit; with the default 5 MB the threshold is
            // 5 * 1024 * 1024 = 5,242,880 bytes.
            if (!fileInfo.Exists || fileInfo.Length < maxFileSizeMb * 1024 * 1024)
                return;

            // Rotate: rename current log to timestamped file
            var rotatedPath = $"{logFilePath}.{DateTime.Now:yyyyMMdd_HHmmss}";
            // Two rotations in the same second produce the same target name, so Move throws and
            // the catch leaves the file unrotated.
            File.Move(logFilePath, rotatedPath);

            // Delete old logs (older than retentionDays)
            DeleteOldLogFiles(Path.GetDirectoryName(logFilePath), retentionDays);
        }
        catch
        {
            // Silently fail rotation - log file remains usable
        }
    }

    /// <summary>
    /// Matches both "name.log.stamp" and "name.x.log" patterns; Distinct stops a file matching both
    /// from being deleted twice.
    /// </summary>
    private static void DeleteOldLogFiles(string? directory, int daysToKeep)
    {
        try
        {
            if (directory == null)
                return;

            // A negative daysToKeep pushes the cutoff into the future, deleting every matching
            // file.
            DateTime cutoffDate = DateTime.Now.AddDays(-daysToKeep);
            foreach (var file in Directory.GetFiles(directory, "*.log.*")
                .Concat(Directory.GetFiles(directory, "*.*.log"))
                .Distinct()
                .ToArray())
            {
                // Age is judged by creation time, not by the timestamp in the rotated name.
                if (File.GetCreationTime(file) < cutoffDate)
                    File.Delete(file);
            }
        }
        catch
        {
            // Silently fail deletion - not critical
        }
    }
}
