/*
 * Ends the network once every receiver relay has seen at least one message of its type.
 * Received<T> appends one relay per type. DefineInterfaces must run after those calls, because it
 * links each relay back to this node and registers it with the orchestrator. Each relay reports to
 * MessageReceived, which marks that relay as seen and keeps the message. Once every receiver is
 * marked, it terminates with all the collected messages.
 */
using MELVENIX.Sesam.Core.Workflow.Contracts;
using System.Collections.Concurrent;

namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes;

// Ends the network processing when all receiving nodes have been activated with the specified type.
public class TerminationNode : IAnalysisNetworkNode, IMessageAggregator
{
    private readonly ConcurrentBag<object> messages = new();
    private readonly ConcurrentDictionary<object, bool> messagesReceivedFromReceivers = new();

    private IAnalysisNetworkOrchestrator? dataFlowOrchestrator;

    public IAnalysisNetworkNode[] Receivers { get; set; } = [];

    public void DefineInterfaces(IAnalysisNetworkOrchestrator dataFlowOrchestrator)
    {
        this.dataFlowOrchestrator = dataFlowOrchestrator;

        // Without receivers nothing could ever call MessageReceived, so registration is refused.
        if (Receivers == null || Receivers.Length == 0)
        {
            throw new InvalidOperationException("The termination condition is complete. At least one terminal node must be added.");
        }

        foreach (var terminalNode in Receivers)
        {
            if (terminalNode is IMessageRelay messageRelay)
            {
                messageRelay.ConnectAggregator(this);
            }
            else
            {
                throw new InvalidOperationException("Terminal nodes in a TerminationCondition must be of type ITerminalNode.");
            }

            terminalNode.DefineInterfaces(dataFlowOrchestrator);
        }
    }

    // Notified by the message relays
    public void MessageReceived(object receiver, object message)
    {
        messagesReceivedFromReceivers[receiver] = true;
        messages.Add(message);

        // Example: with relays for A and B, the messages A, A and B terminate on B, carrying all
        // three messages.
        if (Receivers.All(t => MessageReceived(t)))
        {
            // Signal to the network that processing is completed
            dataFlowOrchestrator!.Terminate(messages.ToArray());
        }
    }

    public TerminationNode Received<T>()
    {
        Receivers = Receivers.Append(new MessageRelay<T>()).ToArray();
        return this;
    }

    private bool MessageReceived(object receiver)
    {
        return messagesReceivedFromReceivers.TryGetValue(receiver, out var result) && result;
    }
}
