namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// One poll of a running licence synchronisation, as reported to SetSyncProgressDetailCallback.
/// Status -2 and -1 mean the job is still running, 0 that it completed.
/// </summary>
public record SyncProgressInfo(int PollCount, TimeSpan Elapsed, int Status, string StatusDescription)
{
    public static string DescribeStatusCode(int status) => status switch
    {
        -2 => "Synchronization queued",
        -1 => "Synchronization in progress",
        0 => "Synchronization completed",
        _ => $"Synchronization failed with status {status}"
    };

    /// <summary>The poll as the licence manager's busy overlay shows it.</summary>
    public string LogMessage => DescribeStatusCode(Status);

    /// <summary>The poll as the licence manager logs it.</summary>
    public string Diagnostics => $"poll {PollCount}, status {Status} ({StatusDescription}), after {Elapsed.TotalSeconds:F0} s";
}
