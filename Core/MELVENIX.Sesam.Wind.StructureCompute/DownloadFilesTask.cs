/*
 * Downloads a blob directory's files to a local folder, blocking until done, then records a
 * completion message and the downloaded-file count on the specification, failing when no files
 * arrived.
 */
using System;
using System.IO;
using System.Threading;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.Sesam.Wind.StructureCompute;

/// <summary>
/// Task for downloading the result files from a blob directory to a local directory.
/// </summary>
public class DownloadFilesTask : ExecutableTaskBase<DownloadSpecification>
{
    protected override void ExecuteTask(IScope scope, DownloadSpecification downloadSpecification)
    {
        long numberOfFiles = 0;
        // Each progress report replaces the count atomically rather than adding to it, so the
        // final value is the last count reported.
        downloadSpecification
            .ComputeClient
            .DownloadFilesAsync(
                downloadSpecification.JobId,
                downloadSpecification.WorkUnitId,
                downloadSpecification.SourceBlobDirectory,
                downloadSpecification.TargetDirectory,
                progress => Interlocked.Exchange(ref numberOfFiles, progress),
                downloadSpecification.SelectionFilter)
            .GetAwaiter()
            .GetResult();

        downloadSpecification.CompletionMessage =
            $"{numberOfFiles} files downloaded to load case folder {Path.GetFileName(downloadSpecification.TargetDirectory)}.";

        downloadSpecification.NumberOfFilesDownloaded = (int)numberOfFiles;

        // The message and count are set first, so they stay on the specification even when this
        // throws.
        if (numberOfFiles == 0)
            throw new Exception($"No files found for load case {downloadSpecification.LoadCaseName}.");
    }
}
