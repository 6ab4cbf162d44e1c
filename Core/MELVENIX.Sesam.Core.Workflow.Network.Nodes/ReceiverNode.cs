using System.Threading.Tasks;

namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes;

// Collects data from the analysis network. This works the same as defining an action, the only difference being that during the collection the data are also cached.
// The result is retrieved by calling GetResultAsync.
public class ReceiverNode<T> : IResultNode
{
    /// <summary>
    /// Filled by the orchestrator's actions; GetResultAsync returns a snapshot array, not the live
    /// list.
    /// </summary>
    private readonly List<T> cache = [];

    public void DefineInterfaces(IAnalysisNetworkOrchestrator analysisNetworkOrchestrator)
    {
        analysisNetworkOrchestrator.AddAction<T>(input => cache.Add(input));
    }

    public async Task<object?> GetResultAsync()
    {
        // A bit silly, but to comply with the IResultNode interface
        await Task.CompletedTask;
        return cache.ToArray();
    }
}
