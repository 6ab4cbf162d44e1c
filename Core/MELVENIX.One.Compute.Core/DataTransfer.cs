using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.One.Compute.Core.FlowModel;
using MELVENIX.One.Compute.Core.Scheduling;

namespace MELVENIX.One.Compute.Core.FlowModel
{
    /// <summary>
    /// An item of a flow model or of the platform's record of one: its id and the tag the client gave it.
    /// </summary>
    public interface IFlowModelItem
    {
        string Id { get; }

        string Tag { get; }
    }

    /// <summary>
    /// Work items that may run side by side.
    /// </summary>
    public class ParallelWork : WorkItem
    {
        public ParallelWork()
        {
        }

        public ParallelWork(IEnumerable<WorkItem> workItems)
        {
            WorkItems = workItems.ToList();
        }

        public List<WorkItem> WorkItems { get; set; } = new List<WorkItem>();

        public override IEnumerable<WorkItem> GetDescendants()
        {
            return WorkItems;
        }
    }
}

namespace MELVENIX.One.Compute.Core.FlowModel.DataTransfer
{
    /// <summary>
    /// Where files are read from or written to.
    /// </summary>
    public abstract class StorageSpecification
    {
    }

    /// <summary>
    /// A directory of the local file system (relative to the work unit's folder on a worker).
    /// </summary>
    public class FileSystemDirectorySpecification : StorageSpecification
    {
        public string Directory { get; set; }

        public override string ToString() => $"directory '{Directory}'";
    }

    /// <summary>
    /// A directory (blob name prefix) in a blob container given by its URL (with its SAS).
    /// </summary>
    public class BlobDirectorySpecification : StorageSpecification
    {
        public string ContainerUrl { get; set; }

        public string Directory { get; set; }

        public override string ToString() => $"blob directory '{Directory}' of {new Uri(ContainerUrl).GetLeftPart(UriPartial.Path)}";
    }

    /// <summary>
    /// The platform's result storage of the job's work item.
    /// </summary>
    public class ResultLakeStorageSpecification : StorageSpecification
    {
    }

    /// <summary>
    /// Files to copy from a source to a destination: the selected file patterns (all when none),
    /// less the excluded ones.
    /// </summary>
    public class FileTransferSpecification
    {
        public StorageSpecification SourceSpecification { get; set; }

        public StorageSpecification DestinationSpecification { get; set; }

        public string[] SelectedFiles { get; set; }

        public string[] ExcludedFiles { get; set; }

        public override string ToString() => $"{SourceSpecification} -> {DestinationSpecification}";
    }
}

namespace MELVENIX.One.Compute.Core.DataTransfer
{
    /// <summary>
    /// One file of a transfer: where it came from and where it went.
    /// </summary>
    public class DataTransferEventArgs : EventArgs
    {
        public DataTransferEventArgs(object source, object destination, Exception exception = null)
        {
            Source = source;
            Destination = destination;
            Exception = exception;
        }

        public object Source { get; }

        public object Destination { get; }

        public Exception Exception { get; }
    }

    /// <summary>
    /// The outcome of one file's transfer.
    /// </summary>
    public class FileTransferResult
    {
        public string SourceFile { get; set; }

        public string DestinationFile { get; set; }

        public JobStatus TransferStatus { get; set; }

        public string Message { get; set; }
    }
}

namespace MELVENIX.One.Compute.Core.Extensions
{
    public static class FlowModelExtensions
    {
        /// <summary>
        /// The items under this one (and, when recursive, under those) that match.
        /// </summary>
        public static IEnumerable<WorkItem> FindItems(this WorkItem workItem, Func<WorkItem, bool> predicate, bool recursive)
        {
            foreach (var item in workItem.GetDescendants())
            {
                if (predicate(item))
                    yield return item;
                if (recursive)
                    foreach (var descendant in item.FindItems(predicate, true))
                        yield return descendant;
            }
        }

        public static bool IsTerminal(this JobStatus status)
        {
            return status is JobStatus.Completed or JobStatus.Faulted or JobStatus.Cancelled;
        }

        /// <summary>
        /// The URI with the text added to its path (the query stays at the end).
        /// </summary>
        public static Uri Append(this Uri uri, string path)
        {
            return new UriBuilder(uri) { Path = uri.AbsolutePath + path }.Uri;
        }
    }
}
