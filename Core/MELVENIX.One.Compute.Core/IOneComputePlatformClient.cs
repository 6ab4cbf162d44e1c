/*
 * Declares the calls a client makes to the compute platform's web API, most of them in pairs: an
 * async form returning a Task and a blocking form with the same parameters and result. The string
 * id that job submission returns is the key that later calls take for status, work items,
 * properties, results, storage, monitoring, cancellation and deletion. With nullable annotations
 * enabled, the `?` on continuation tokens and on some results marks where null may be passed or
 * returned.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MELVENIX.One.Compute.Core.FlowModel;
using MELVENIX.One.Compute.Core.JobProperties;
using JobPropertiesRecord = MELVENIX.One.Compute.Core.JobProperties.JobProperties;
using MELVENIX.One.Compute.Core.Scheduling;
using MELVENIX.One.Compute.Core.UserData;

namespace MELVENIX.One.Compute.Core.PlatformClient
{
    /// <summary>
    /// Client of the OneCompute platform web API: jobs, their work items and results, storage
    /// containers, blobs and tables (see OneComputePlatformClient).
    /// </summary>
    public interface IOneComputePlatformClient
    {
        /// <summary>
        /// With a cancellation token, submission yields the new job's id as a string, as SubmitJob
        /// does; the overload without a token yields an IJobMonitor instead.
        /// </summary>
        Task<string> SubmitJobAsync(Job job, CancellationToken cancellationToken);
        Task<IJobMonitor> SubmitJobAsync(Job job);
        string SubmitJob(Job job);
        /// <summary>
        /// Tokens are issued per job and user, with separate worker and user forms.
        /// </summary>
        Task<string> GetSignalRWorkerTokenAsync(string jobId, string userId);
        string GetSignalRWorkerToken(string jobId, string userId);
        Task<string> GetSignalRUserTokenAsync(string jobId, string userId);
        string GetSignalRUserToken(string jobId, string userId);
        Task CancelJobAsync(string jobId);
        void CancelJob(string jobId);
        Task DeleteJobAsync(string jobId);
        void DeleteJob(string jobId);
        Task<IEnumerable<JobInfo>> GetJobsAsync();
        IEnumerable<JobInfo> GetJobs();
        Task<JobInfo> GetJobStatusAsync(string jobId);
        JobInfo GetJobStatus(string jobId);
        Task<IEnumerable<WorkItemInfo>> GetWorkItemInfoAsync(string jobId);
        IEnumerable<WorkItemInfo> GetWorkItemInfo(string jobId);
        Task<IEnumerable<JobPropertiesRecord>> GetJobPropertiesAsync();
        /// <summary>
        /// The paged form takes a nullable continuation token and returns a JobPropertiesSegment,
        /// beside the forms that return every record as one sequence.
        /// </summary>
        Task<JobPropertiesSegment> GetJobPropertiesInSegmentsAsync(string? continuationToken);
        IEnumerable<JobPropertiesRecord> GetJobProperties();
        JobPropertiesSegment GetJobPropertiesInSegments(string? continuationToken);
        /// <summary>
        /// The per-job overload returns a nullable record, so callers must handle a null result.
        /// </summary>
        Task<JobPropertiesRecord?> GetJobPropertiesAsync(string jobId);
        JobPropertiesRecord? GetJobProperties(string jobId);
        Task<IEnumerable<WorkItemProperties>> GetWorkItemPropertiesAsync(string jobId);
        IEnumerable<WorkItemProperties> GetWorkItemProperties(string jobId);
        Task<WorkItemProperties> GetWorkItemPropertiesAsync(string jobId, string workItemId);
        WorkItemProperties GetWorkItemProperties(string jobId, string workItemId);
        Task<WorkItemInfo> GetWorkItemInfoAsync(string jobId, string workItemId);
        WorkItemInfo GetWorkItemInfo(string jobId, string workItemId);
        Task<IEnumerable<string>> GetContainersAsync();
        IEnumerable<string> GetContainers();
        /// <summary>
        /// days is optional and nullable, so leaving it out passes null; the read-only variants
        /// below take the same arguments.
        /// </summary>
        Task<Uri> GetContainerUriAsync(string containerName, int? days = null);
        Uri GetContainerUri(string containerName, int? days = null);
        Task<Uri> GetContainerUriReadOnlyAsync(string containerName, int? days = null);
        Uri GetContainerUriReadOnly(string containerName, int? days = null);
        /// <summary>
        /// One call covers many blob paths and returns a sequence of URIs for them.
        /// </summary>
        Task<IEnumerable<Uri>> GetBlobUrisAsync(string containerName, IEnumerable<string> blobPaths, int? days = null);
        IEnumerable<Uri> GetBlobUris(string containerName, IEnumerable<string> blobPaths, int? days = null);
        Task<IEnumerable<Uri>> GetBlobUrisReadOnlyAsync(string containerName, IEnumerable<string> blobPaths, int? days = null);
        IEnumerable<Uri> GetBlobUrisReadOnly(string containerName, IEnumerable<string> blobPaths, int? days = null);
        Task<IEnumerable<Result>> GetWorkItemResultsAsync(string jobId);
        IEnumerable<Result> GetWorkItemResults(string jobId);
        Task<Result> GetWorkItemResultAsync(string jobId, string workItemId);
        Result GetWorkItemResult(string jobId, string workItemId);
        /// <summary>
        /// These four calls exist only in async form, with no blocking counterpart.
        /// </summary>
        Task<string> GetAppInfo();
        Task<string> GetAuthInfo();
        Task<IEnumerable<string>> GetRoles();
        Task<IEnumerable<string>> GetIdentityNames();
        /// <summary>
        /// Takes the id of an already submitted job, giving a monitor like the one
        /// SubmitJobAsync(Job) returns at submission.
        /// </summary>
        Task<IJobMonitor> BeginMonitorJobAsync(string jobId);
        /// <summary>
        /// The result is nullable, so a missing container URI reaches the caller as null.
        /// </summary>
        Task<Uri?> GetWorkItemStorageContainerUriAsync(string jobId, string workUnitId, string containerName);
        Uri? GetWorkItemStorageContainerUri(string jobId, string workUnitId, string containerName);
        Task<IEnumerable<WorkItemStorageInfo>> GetWorkItemStorageInfoAsync(string jobId, string containerName);
        IEnumerable<WorkItemStorageInfo> GetWorkItemStorageInfo(string jobId, string containerName);
        Task<IEnumerable<TableInfo>> GetTablesAsync();
        IEnumerable<TableInfo> GetTables();
        /// <summary>
        /// Table URIs are looked up by TableProperties, while deletion takes only the table name.
        /// </summary>
        Task<Uri> GetTableUriAsync(TableProperties tableProperties);
        Uri GetTableUri(TableProperties tableProperties);
        Task DeleteTableAsync(string tableName);
        void DeleteTable(string tableName);
        Task<string> GetWorkerStorageAsync();
        string GetWorkerStorage();
        Task<string> GetWorkerGlobalStorageAsync();
        string GetWorkerGlobalStorage();
    }
}
