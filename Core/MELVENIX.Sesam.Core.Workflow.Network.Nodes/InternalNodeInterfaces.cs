namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes;

// Used when connecting relays with the aggregators
internal interface IMessageRelay
{
    /// <summary>
    /// Sets the aggregator that the relay notifies for each message.
    /// </summary>
    void ConnectAggregator(IMessageAggregator aggregator);
}

// Aggregates the relay messages
internal interface IMessageAggregator
{
    /// <summary>
    /// Called by a relay for every message it receives.
    /// </summary>
    void MessageReceived(object receiver, object message);
}
