namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes;

// Ends the network processing when activated with any object.
public class NetworkTerminationActivity<T> : IAnalysisNetworkNode
{
    public void DefineInterfaces(IAnalysisNetworkOrchestrator dataFlowOrchestrator)
    {
        // Returns null where an enumeration is expected; the network ends through Terminate.
        dataFlowOrchestrator.AddMultiValuedFunction<T, object?>(o =>
        {
            dataFlowOrchestrator.Terminate(o!);
            return null;
        });
    }
}
