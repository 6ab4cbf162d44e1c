/*
 * Contract for nodes that register their handlers with an orchestrator.
 */
namespace MELVENIX.Sesam.Core.Workflow.Network;

public interface IAnalysisNetworkNode
{
    void DefineInterfaces(IAnalysisNetworkOrchestrator analysisNetworkOrchestrator);
}
