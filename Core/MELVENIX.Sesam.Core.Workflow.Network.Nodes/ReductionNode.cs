using MELVENIX.Sesam.Core.Workflow.Network.Commands;
using MELVENIX.Sesam.Core.Workflow.Contracts;
using System.Collections.Concurrent;

namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes;

// Implements the fan-in
public abstract class ReductionNode<T> : IAnalysisNetworkNode
{
    private ConcurrentBag<T>? cache;
    private IAnalysisNetworkOrchestrator? orchestrator;

    public void DefineInterfaces(IAnalysisNetworkOrchestrator dataFlowOrchestrator)
    {
        // A new bag per DefineInterfaces call, so each definition starts with no collected items.
        cache = [];
        orchestrator = dataFlowOrchestrator;

        dataFlowOrchestrator.AddFunction<T, object?>(input =>
        {
            cache.Add(input);
            return null;
        });

        // A CompletionMessage triggers the reduction over everything collected so far.
        dataFlowOrchestrator.AddFunction<CompletionMessage, object?>(completion =>
        {
            var result = Reduce(cache);

            // Not awaited, so the handler returns before the result is handled and publish errors
            // are not observed here.
            _ = dataFlowOrchestrator.PublishAsync(result);
            return null;
        });

    }

    /// <summary>
    /// Signals that the reduction process is complete and the network should end. The completionResult is passed 
    /// to the orchestrator’s Terminate method which should be received by the network’s Completed awaiter.
    /// </summary>
    /// <param name="completionResult">The result of the reducation.</param>
    protected void Complete(object completionResult)
    {
        // Fails if called before DefineInterfaces has stored the orchestrator.
        orchestrator!.Terminate(completionResult);
    }

    protected abstract object? Reduce(IEnumerable<T> data);
}
