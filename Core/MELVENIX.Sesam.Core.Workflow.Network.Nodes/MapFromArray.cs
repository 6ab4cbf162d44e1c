namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes;

// Mapping step: fan-out
public class MapFromArray<T> : MappingNode<T[]>
{
    /// <summary>
    /// Publishes each array element as its own message; an empty array publishes nothing.
    /// </summary>
    protected override void Map(IAnalysisNetworkOrchestrator dataFlowOrchestrator, T[] inputCollection)
    {
        foreach (var item in inputCollection)
        {
            // block until that processing has finished
            dataFlowOrchestrator.PublishAsync(item).GetAwaiter().GetResult();
        }
    }
}
