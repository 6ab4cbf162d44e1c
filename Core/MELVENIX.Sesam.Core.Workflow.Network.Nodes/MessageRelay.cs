namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes;

// Helper class used in TerminationCondition. Each relay is notifying the message aggregator when it has received the
// subscribed type. The aggregator keeps track on how many relays have been notified.
public class MessageRelay<T>: IAnalysisNetworkNode, IMessageRelay
{
    /// <summary>
    /// Null until a TerminationNode connects it; messages received before that are dropped.
    /// </summary>
    private IMessageAggregator? messageAggregator;

    void IMessageRelay.ConnectAggregator(IMessageAggregator aggregator)
    {
        messageAggregator = aggregator;
    }

    void IAnalysisNetworkNode.DefineInterfaces(IAnalysisNetworkOrchestrator dataFlowOrchestrator)
    {
        // Passes itself as the receiver key so the aggregator can tell the relays apart.
        dataFlowOrchestrator.AddAction<T>(o =>
        {
            messageAggregator?.MessageReceived(this, o!);
        });
    }
}
