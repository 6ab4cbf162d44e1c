namespace MELVENIX.Sesam.Core.Workflow.Network;

/// <summary>
/// Used by nodes to register handlers, publish messages and end the run.
/// </summary>
public interface IAnalysisNetworkOrchestrator : IEventPublisher
{
    /// <summary>
    /// Indicates whether the processing is canceled.
    /// </summary>
    bool IsCanceled { get; }

    /// <summary>
    /// Defines a function where the result of a input of type T is piped to the resulting process.
    /// </summary>
    void AddFunction<TIn, TOut>(Func<TIn, TOut> function, Func<TIn, bool>? condition = null);

    /// <summary>
    /// Defines an action where no objects are subsequently piped to the proces.
    /// </summary>
    void AddAction<TIn>(Action<TIn> action, Func<TIn, bool>? condition = null, Func<TIn, bool>? processingCondition = null);

    /// <summary>
    /// Defines a function where the result of a input of type T is piped to the resulting process in an enumeration
    /// </summary>
    void AddMultiValuedFunction<TIn, TOut>(Func<TIn, IEnumerable<TOut>> multiValuedFunction, Func<TIn, bool>? condition = null);

    /// <summary>
    /// Ends the network processing with the given output.
    /// </summary>
    void Terminate(object output);
}
