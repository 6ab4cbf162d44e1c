using System;
using System.Threading;
using GALDALOR.Sesam.ExecutionModel;

namespace MELVENIX.Sesam.Wind.StructureCompute;

/// <summary>
/// Holds parameters about what to download from the cloud.
/// </summary>
/// <param name="loadCaseName">
/// Name of this particular load case.
/// </param>
/// <param name="computeClient">
/// Client handling the communication to cloud storage.
/// </param>
/// <param name="jobId">
/// Id of ongoing job.
/// </param>
/// <param name="workUnitId">
/// Id of ongoing work unit.
/// </param>
/// <param name="blobDirectory">
/// Uri to blob directory.
/// </param>
/// <param name="targetDirectory">
/// The target local directory.
/// </param>
/// <param name="selectionFilter">
/// Optional filter to restrict which files are downloaded based on their file name.
/// </param>
/// <param name="cancellationToken">
/// Cancellation token for the operation.
/// </param>
public class DownloadSpecification(
    string loadCaseName,
    WindComputeClient computeClient,
    string jobId,
    string workUnitId,
    string blobDirectory,
    string targetDirectory,
    Func<string, bool> selectionFilter,
    CancellationToken cancellationToken
    ) : SesamWindExecutableContext
{
    /// <summary>
    /// Gets name of this particular load case.
    /// </summary>
    public string LoadCaseName { get; } = loadCaseName;

    /// <summary>
    /// Gets client handling the communication to cloud storage.
    /// </summary>
    public WindComputeClient ComputeClient { get; } = computeClient;

    /// <summary>
    /// Gets id of ongoing job.
    /// </summary>
    public string JobId { get; } = jobId;

    /// <summary>
    /// Gets id of ongoing work unit.
    /// </summary>
    public string WorkUnitId { get; } = workUnitId;

    /// <summary>
    /// Gets the blob directory.
    /// </summary>
    public string SourceBlobDirectory { get; } = blobDirectory;

    /// <summary>
    /// Gets the target local directory.
    /// </summary>
    public string TargetDirectory { get; } = targetDirectory;

    /// <summary>
    /// Gets optional filter function for selecting files based on their names.
    /// </summary>
    public Func<string, bool>? SelectionFilter { get; } = selectionFilter;

    /// <summary>
    /// Gets cancellation token for the operation.
    /// </summary>
    public CancellationToken CancellationToken { get; } = cancellationToken;

    /// <summary>
    /// Gets or sets number of files downloaded.
    /// </summary>
    public int NumberOfFilesDownloaded { get; set; }
}
