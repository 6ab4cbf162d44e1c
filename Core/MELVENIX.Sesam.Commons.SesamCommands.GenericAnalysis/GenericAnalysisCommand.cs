using System.Runtime.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;

namespace MELVENIX.Sesam.Commons.SesamCommands.GenericAnalysis;

/// <summary>
/// Generic command to execute an executable along with the arguments
/// </summary>
[DataContract]
public class GenericAnalysisCommand : ExecutableCommandBase
{
    /// <summary>
    /// Held so GetTaskResult returns the results the task stored on this same context.
    /// </summary>
    private GenericAnalysisContext context;

    /// <summary>
    /// The executable to run
    /// </summary>
    [DataMember]
    public string Executable { get; set; }

    /// <inheritdoc />
    public override IExecutableTask GetExecutableTask()
    {
        return new GenericAnalysisTask();
    }

    /// <inheritdoc />
    public override object GetTaskInput(object data = null)
    {
        context = new GenericAnalysisContext()
        {
            Executable = this.Executable,
            Arguments = this.Arguments
        };
        return context;
    }

    /// <inheritdoc />
    public override object GetTaskResult(object data = null)
    {
        // Null before GetTaskInput has run or before the task has filled in results.
        return context?.Results;
    }
}
