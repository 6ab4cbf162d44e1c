using System;
using System.Collections.Generic;

namespace MELVENIX.One.Compute.Core.FlowModel
{
    /// <summary>
    /// A node of a compute flow model: a unit of work or a composition of work items.
    /// </summary>
    public abstract class WorkItem : IFlowModelItem
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// The client's name for the item (a wind job's load-case folder).
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// The work items this one is composed of.
        /// </summary>
        public virtual IEnumerable<WorkItem> GetDescendants()
        {
            yield break;
        }
    }

    /// <summary>
    /// Work items run one after the other; DataFlowOptions says how data passes between them.
    /// </summary>
    public class SequentialWork : WorkItem
    {
        public enum ExecutableWorkDataFlowOptions
        {
            /// <summary>
            /// Each item gets the result of the one before; the last result is the result.
            /// </summary>
            StandardPipeline,

            /// <summary>
            /// Item i gets element i of the input collection; the results are collected.
            /// </summary>
            SplitCollection,

            /// <summary>
            /// Every item gets the input; the results are collected.
            /// </summary>
            CollectResults
        }

        public List<WorkItem> WorkItems { get; set; } = new List<WorkItem>();

        public ExecutableWorkDataFlowOptions DataFlowOptions { get; set; }

        public override IEnumerable<WorkItem> GetDescendants()
        {
            return WorkItems;
        }
    }

    /// <summary>
    /// A leaf of the flow model: it holds the work to execute, or the data a factory makes that
    /// work from.
    /// </summary>
    public class WorkUnit : WorkItem
    {
        public WorkUnit(object work)
        {
            Work = work;
        }

        public object Work { get; }

        /// <summary>
        /// The program the worker runs for the unit.
        /// </summary>
        public string Command { get; set; }

        public DataTransfer.FileTransferSpecification[] InputFileSpecifications { get; set; }

        public DataTransfer.FileTransferSpecification[] OutputFileSpecifications { get; set; }

        /// <summary>
        /// The work item to execute: the held work when it is one, else what the factory makes
        /// of it.
        /// </summary>
        public WorkItem GetExecutableWork(Func<object, WorkItem> factory)
        {
            return Work as WorkItem ?? factory?.Invoke(Work)
                ?? throw new InvalidOperationException($"Work unit {Id} holds no executable work.");
        }
    }
}

namespace MELVENIX.One.Compute.Core.Scheduling
{
    /// <summary>
    /// Status of a work item.
    /// </summary>
    public enum WorkStatus
    {
        New,
        InProgress,
        Completed,
        Failed,
        Aborted
    }
}
