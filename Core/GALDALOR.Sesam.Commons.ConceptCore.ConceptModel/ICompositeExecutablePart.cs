using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Commons.ConceptCore.ConceptModel;

/// <summary>
/// Interface to specify that the part (concepts) can be run as part of broader execution.
/// This execution calls this and related methods in beginning and end makes it possible to 
/// offload the amount of the wrapping executions. This is mainly to improve performance as this caused 
/// lots of inefficient reloads. Adding output notifications in the chain in some cases.
/// </summary>
public interface ICompositeExecutablePart
{
    /// <summary>
    /// True if results are up-to-date, false otherwise.
    /// </summary>
    bool AreResultsUpToDate { get; }

    /// <summary>
    /// Obtains the model that describes the execution.
    /// </summary>
    /// <param name="task">The task (model) that describes the execution.</param>
    /// <param name="context">Optional, information that is needed to complete the execution.</param>
    /// <param name="throwException">Optional, lets you choose if an exception should be thrown if one occurs.</param>
    void GetExecutionModel(out IExecutableTask task, out object context, bool throwException = true);

    /// <summary>
    /// Handles any action that is necessary to complete the execution.
    /// </summary>
    /// <param name="context">Information that is needed to complete the execution.</param>
    void HandleExecutionCompleted(object context);
}
