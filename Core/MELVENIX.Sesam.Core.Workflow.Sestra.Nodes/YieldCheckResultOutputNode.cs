/*
 * Groups per-element yield stress results into one YieldStressResultCase per result case id and
 * publishes each case once all of its elements have arrived. A case's element results and its
 * completion message may arrive in either order. Each handler records what it received and calls
 * FlushMessagesIfReady. That method publishes every case whose received element count equals the
 * NumberOfElementsComputed given in its completion message. Messages whose RunId differs from this
 * node's run id are ignored, and the collected cases and counters are changed under lockObject.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.YieldCheck.Plates;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    public class YieldCheckResultOutputNode : AnalysisNetworkNode

    {
        /// <summary>
        /// Running count of element results received for each result case id; it is compared with
        /// the completion message's element count.
        /// </summary>
        private readonly ConcurrentDictionary<int, int> numberOfReceivedYieldElementsOnResultCase = new();
        private object lockObject = new object();
        private ConcurrentDictionary<int, YieldStressResultCase> yieldResultCases = new ConcurrentDictionary<int, YieldStressResultCase>();
        private ConcurrentDictionary<int, YieldResultCaseComputationCompletedMessage> yieldProcessingCompletedMessages = new ConcurrentDictionary<int, YieldResultCaseComputationCompletedMessage>();
        private readonly string runId;

        public YieldCheckResultOutputNode(YieldCheckInput yieldCheckInput, string workingDirectory): base()
        {
            DefineAction<YieldStressElementResult>(message => OutputYieldResults(message));
            DefineAction<YieldResultCaseComputationCompletedMessage>(message => CompleteYieldOutputForResultCase(message));
            // A missing run id falls back to "yield", the same default that YieldResultWriter
            // uses, so both nodes accept the same messages.
            runId = yieldCheckInput.RunId ?? "yield";
        }

        private void OutputYieldResults(YieldStressElementResult yieldStressResult)
        {
            if (yieldStressResult.RunId != runId)
                return;

            lock (lockObject)
            {
                if (!yieldResultCases.TryGetValue(yieldStressResult.ResultCaseId, out var theCase))
                {
                    theCase = new YieldStressResultCase();
                    theCase.ResultCaseId = yieldStressResult.ResultCaseId;
                    theCase.TimeInstant = yieldStressResult.TimeInstant;
                    theCase.ElementResults = new List<YieldStressElementResult>();
                    theCase.RunId = runId;
                    yieldResultCases.TryAdd(yieldStressResult.ResultCaseId, theCase);
                }

                theCase.ElementResults.Add(yieldStressResult);
                if (!numberOfReceivedYieldElementsOnResultCase.ContainsKey(yieldStressResult.ResultCaseId))
                {
                    numberOfReceivedYieldElementsOnResultCase.TryAdd(yieldStressResult.ResultCaseId, 1);
                }
                else
                {
                    ++numberOfReceivedYieldElementsOnResultCase[yieldStressResult.ResultCaseId];
                }

                FlushMessagesIfReady();
            }
        }

        private void CompleteYieldOutputForResultCase(YieldResultCaseComputationCompletedMessage yieldProcessingCompleted)
        {
            if (runId != yieldProcessingCompleted.RunId)
                return;

            // While a completion message for a result case id is still pending, a second one for
            // the same id is dropped by TryAdd.
            yieldProcessingCompletedMessages.TryAdd(yieldProcessingCompleted.ResultCaseId, yieldProcessingCompleted);

            FlushMessagesIfReady();
        }

        private void FlushMessagesIfReady()
        {
            lock (lockObject)
            {
                // Enumerating a ConcurrentDictionary tolerates the removals made inside the loop.
                // A case that reports zero computed elements never gets a counter entry, so this
                // node never publishes it.
                foreach (var resultCaseId in yieldProcessingCompletedMessages
                             .Where(msg =>
                                 numberOfReceivedYieldElementsOnResultCase.TryGetValue(msg.Key, out int nReceived) &&
                                 nReceived == msg.Value.NumberOfElementsComputed
                             ).Select(msg => msg.Key))
                {
                    if (yieldResultCases.TryRemove(resultCaseId, out var resultCase))
                    {
                        // The first-case flag comes only from the completion message, never from
                        // the element results.
                        resultCase.IsFirstResultCase = yieldProcessingCompletedMessages[resultCaseId].IsFirstResultCase;
                        // The publish is awaited while lockObject is held, so two flushes from
                        // this node cannot publish at the same time.
                        PublishAsync(resultCase).GetAwaiter().GetResult();
                        yieldProcessingCompletedMessages.TryRemove(resultCaseId, out _);
                    }
                    else
                    {
                        // Reached when the counts match but no collected case exists. This
                        // happens, for example, when a completion message repeats for a case
                        // already published, because counters are not removed on publish.
                        throw new Exception("Workflow error. The result case was not found.");
                    }
                }
            }
        }
    }
}
