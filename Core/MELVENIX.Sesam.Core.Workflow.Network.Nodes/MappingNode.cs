/*
 * Base for fan-out steps: it registers a function on T that passes each input and the orchestrator
 * to Map, then returns null.
 */
using MELVENIX.Sesam.Core.Workflow.Contracts;

namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes;

public abstract class MappingNode<T>: IAnalysisNetworkNode
{
    public virtual void DefineInterfaces(IAnalysisNetworkOrchestrator dataFlowOrchestrator)
    {
        dataFlowOrchestrator.AddFunction<T, object?>(input =>
        {
            Map(dataFlowOrchestrator, input);
            return null;
        });
    }

    protected abstract void Map(IAnalysisNetworkOrchestrator dataFlowOrchestrator, T input);
}
