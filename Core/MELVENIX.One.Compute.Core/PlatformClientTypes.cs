using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MELVENIX.One.Compute.Core.Scheduling;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MELVENIX.One.Compute.Core.FlowModel
{
    /// <summary>
    /// A compute job: its work, the service that runs it, and string properties (a missing one
    /// reads as null).
    /// </summary>
    public class Job
    {
        public string JobId { get; set; } = Guid.NewGuid().ToString();

        public string ServiceName { get; set; }

        public WorkItem Work { get; set; }

        /// <summary>
        /// The client's name for the job (a wind job's time-stamped workspace).
        /// </summary>
        public string ClientReference { get; set; }

        public SchedulingOptions SchedulingOptions { get; set; }

        /// <summary>
        /// The pool of machines to run on; null lets the service choose.
        /// </summary>
        public string PoolId { get; set; }

        public PropertyDictionary Properties { get; set; } = new PropertyDictionary();

        public class PropertyDictionary : Dictionary<string, string>
        {
            public new string this[string key]
            {
                get => TryGetValue(key, out var value) ? value : null;
                set => base[key] = value;
            }
        }
    }
}

namespace MELVENIX.One.Compute.Core.Scheduling
{
    public enum JobStatus
    {
        Pending,
        Running,
        Completed,
        Faulted,
        Cancelled,
        Canceled = Cancelled
    }

    public enum FailureStrategy
    {
        StopAllUnscheduledWorkItems
    }

    /// <summary>
    /// How the platform schedules the job's work items.
    /// </summary>
    public class SchedulingOptions
    {
        public FailureStrategy FailureStrategy { get; set; }

        public int MaxTaskRetryCount { get; set; }
    }

    /// <summary>
    /// The status of a job as the platform reports it.
    /// </summary>
    public class JobInfo
    {
        public string JobId { get; set; }
        public string ClientReference { get; set; }
        public JobStatus Status { get; set; }
        public double Progress { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The status of a work item of a job (the job's statuses).
    /// </summary>
    public class WorkItemInfo
    {
        public string JobId { get; set; }
        public string Id { get; set; }
        public JobStatus Status { get; set; }
        public double Progress { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The result a work item produced.
    /// </summary>
    public class Result
    {
        public string WorkItemId { get; set; }
        public string Content { get; set; }
    }
}

namespace MELVENIX.One.Compute.Core.JobProperties
{
    public class JobProperties
    {
        public string JobId { get; set; }
        public string ServiceName { get; set; }
        public DateTime CreationTimestamp { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }

    /// <summary>
    /// One segment of the job properties; a null continuation token ends the list.
    /// </summary>
    public class JobPropertiesSegment
    {
        public JobProperties[] JobProperties { get; set; }
        public string ContinuationToken { get; set; }
    }

    /// <summary>
    /// What the platform keeps of a work item: its tag, parent, folder and result storage.
    /// </summary>
    public class WorkItemProperties : FlowModel.IFlowModelItem
    {
        public string JobId { get; set; }
        public string Id { get; set; }
        public string Tag { get; set; }
        public string ParentId { get; set; }
        public string ResultStorageType { get; set; }
        public string WorkItemDirectory { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }
}

namespace MELVENIX.One.Compute.Core.UserData
{
    public class TableInfo
    {
        public string TableName { get; set; }
    }

    public class TableProperties
    {
        public TableProperties()
        {
        }

        public TableProperties(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; set; }
    }

    public class WorkItemStorageInfo
    {
        public string WorkItemId { get; set; }
        public string ContainerUri { get; set; }
    }
}

namespace MELVENIX.One.Compute.Core.SignalR
{
    public enum SignalRTokenTypes
    {
        worker,
        user
    }
}

namespace MELVENIX.One.Compute.Core.PlatformClient.ApiErrors
{
    /// <summary>
    /// The error body the platform answers a refused request with.
    /// </summary>
    public class ApiErrorInfo
    {
        public string Message { get; set; }
        public int StatusCode { get; set; }
    }

    public class ForbiddenErrorInfo : ApiErrorInfo
    {
    }

    public class PaymentRequiredErrorInfo : ApiErrorInfo
    {
    }
}

namespace MELVENIX.One.Compute.Core.PlatformClient
{
    /// <summary>
    /// Supplies the platform base address and the access tokens of a client.
    /// </summary>
    public interface IOneComputePlatformClientAuthenticator
    {
        string BaseAddress { get; }

        Task<string> GetAccessTokenAsync();
    }

    /// <summary>
    /// Watches a submitted job until it ends.
    /// </summary>
    public interface IJobMonitor
    {
        const int DefaultPollingIntervalSeconds = 5;

        event EventHandler<JobInfo> JobStatusChanged;

        Task<JobInfo> AwaitTermination { get; }

        void BeginMonitorJob(string jobId, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Polls the job status at the given interval, reports each change and ends when the job has
    /// completed, faulted or been cancelled.
    /// </summary>
    public class JobMonitor : IJobMonitor
    {
        private readonly int pollingIntervalSeconds;
        private readonly IOneComputePlatformClient client;
        private readonly TaskCompletionSource<JobInfo> termination = new TaskCompletionSource<JobInfo>();

        public JobMonitor(int pollingIntervalSeconds, IOneComputePlatformClient client)
        {
            this.pollingIntervalSeconds = pollingIntervalSeconds;
            this.client = client;
        }

        public event EventHandler<JobInfo> JobStatusChanged;

        public Task<JobInfo> AwaitTermination => termination.Task;

        public void BeginMonitorJob(string jobId, CancellationToken cancellationToken)
        {
            _ = Task.Run(async () =>
            {
                JobStatus? last = null;
                try
                {
                    while (true)
                    {
                        var info = await client.GetJobStatusAsync(jobId);
                        if (info != null && info.Status != last)
                        {
                            last = info.Status;
                            JobStatusChanged?.Invoke(this, info);
                        }
                        if (info != null && info.Status is JobStatus.Completed or JobStatus.Faulted or JobStatus.Cancelled)
                        {
                            termination.TrySetResult(info);
                            return;
                        }
                        await Task.Delay(TimeSpan.FromSeconds(Math.Max(pollingIntervalSeconds, 1)), cancellationToken);
                    }
                }
                catch (Exception e)
                {
                    termination.TrySetException(e);
                }
            });
        }
    }
}

namespace MELVENIX.One.Compute.Core.Utilities
{
    public static class StreamHelper
    {
        /// <summary>
        /// Writes the object as JSON (UTF-8) to the stream.
        /// </summary>
        public static void Serialize(object value, Stream stream, bool leaveOpen, JsonSerializerSettings settings)
        {
            using var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, leaveOpen);
            JsonSerializer.Create(settings).Serialize(writer, value);
        }
    }
}

namespace MELVENIX.One.Compute.Core.Serialization
{
    /// <summary>
    /// Lets JSON type names bind only to this product's own types (names starting "MELVENIX.")
    /// and to framework types, so a payload cannot name an arbitrary type.
    /// </summary>
    public class MelvenixPrefixJsonSerializationBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (!typeName.StartsWith("MELVENIX.", StringComparison.Ordinal) && !typeName.StartsWith("System.", StringComparison.Ordinal))
                throw new JsonSerializationException($"Type {typeName} is not allowed.");
            return base.BindToType(assemblyName, typeName);
        }
    }
}

namespace MELVENIX.One.Compute.StorageLibrary.Azure.WorkerStorage
{
    public class WorkerStorageConnectionStringInfo
    {
        public string StorageConnectionString { get; set; }
        public string GlobalStorageConnectionString { get; set; }
    }
}
