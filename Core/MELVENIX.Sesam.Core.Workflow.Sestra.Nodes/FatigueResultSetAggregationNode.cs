/*
 * Collects fatigue check point results until the expected count has arrived, then publishes them
 * together as one AggregatedFatigueCheckResult and starts a new queue. Progress is reported as the
 * fraction of results received so far.
 */
using System.Collections.Concurrent;
using MELVENIX.Sesam.Core.Workflow.Contracts;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    public class FatigueResultSetAggregationNode : AnalysisNetworkNode, IProvideWorkProgressInfo
    {
        /// <summary>
        /// Set once in the constructor. Both the publish trigger and the progress ratio compare
        /// against it.
        /// </summary>
        private readonly int expectedNumberOfCheckPointResults;
        private int numberOfReceivedCheckPointResults;
        private ConcurrentQueue<FatigueCheckPointResult> checkPointResults = new ConcurrentQueue<FatigueCheckPointResult>();

        public FatigueResultSetAggregationNode(int expectedNumberOfFatigueResults)
            : base(false)
        {
            expectedNumberOfCheckPointResults = expectedNumberOfFatigueResults;
            DefineAction<FatigueCheckPointResult>(AddCheckPointResult);
        }

        public WorkProgressInfo GetWorkProgress()
        {
            // For example, expecting 4 with 3 received gives progress 0.75 and Running, and 4
            // received gives Completed.
            var status = numberOfReceivedCheckPointResults == expectedNumberOfCheckPointResults ? WorkStatus.Completed : WorkStatus.Running;
            return new WorkProgressInfo { Progress = numberOfReceivedCheckPointResults / (double)expectedNumberOfCheckPointResults, Status = status, };
        }

        private void AddCheckPointResult(FatigueCheckPointResult fatigueCheckPointResult)
        {
            // Enqueueing, counting and the publish check happen together under the lock, so the
            // batch taken holds exactly the counted results.
            lock (checkPointResults)
            {
                checkPointResults.Enqueue(fatigueCheckPointResult);
                numberOfReceivedCheckPointResults++;
                if (numberOfReceivedCheckPointResults == expectedNumberOfCheckPointResults)
                {
                    var result = new AggregatedFatigueCheckResult { FatigueCheckPointResults = checkPointResults.ToArray() };
                    checkPointResults = new ConcurrentQueue<FatigueCheckPointResult>();
                    // The publish is waited on synchronously before the handler returns.
                    PublishAsync(result).GetAwaiter().GetResult();
                }
            }
        }
    }
}
