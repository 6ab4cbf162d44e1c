using MELVENIX.Sesam.Core.Workflow.Contracts;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.Core.Workflow.Network;
public interface IAnalysisNetwork
{
    /// <summary>
    /// Occurs when an analysis node in the network publishes an event.
    /// </summary>
    event EventHandler<ExecutionEventArgs> ExecutionEvent;
    /// <summary>
    /// Raised with the new state when the network changes state.
    /// </summary>
    event EventHandler<AnalysisNetworkState> NetworkStateChanged;

    /// <summary>
    /// Defines a network by forming a workflow, setting validator, brokers and messages.
    /// </summary>
    /// <param name="nodes">The network nodes.</param>
    /// <param name="autoTerminate">Set to true if the network should be completed by the EventPublisher.</param>
    /// <returns></returns>
    Task Define(IEnumerable<IAnalysisNetworkNode> nodes, bool autoTerminate = false);

    /// <summary>
    /// Submits an object to a network. 
    /// </summary>
    /// <param name="message"> The object to submit</param>
    /// <returns></returns>
    Task PostMessageAsync(object message);

    /// <summary>
    /// Ends the network processing. 
    /// </summary>
    Task CompleteAsync();

    /// <summary>
    /// Returns result from a network. 
    /// When the network is in the AnalysisNetworkState.Terminated state
    /// and the network is defined to sent results back to the network, it returns it the its current value.
    /// </summary>
    /// <returns></returns>
    Task<IEnumerable<object>?> GetResultsAsync();

    /// <summary>
    /// Returns true if objects of inputType would be accepted by the network.
    /// </summary>
    bool Takes(Type inputType);
}
