namespace MELVENIX.Sesam.Core.Workflow.Network;

/// <summary>
/// Documents the possible states of the analysis network.
/// </summary>
public enum AnalysisNetworkState
{
    /// <summary>
    /// The network is created and waiting for transition to the Processing state.
    /// </summary>
    Idle,

    /// <summary>
    /// The network is processing messages.
    /// </summary>
    Processing,

    /// <summary>
    /// The network is terminated and waiting for a new definition or to be disposed.
    /// </summary>
    Terminated
}
