// Missing own code of namespace MELVENIX.One.Workflow.CommandModel.ExecutableCommands (no part holds
// it), written from its callers (025 TaskExecutionService, 060 activities and executable concepts).
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.One.Workflow.CommandModel.ExecutableCommands
{
    /// <summary>A job that is run as an executable task with an input built by the command.</summary>
    public interface IExecutableCommand
    {
        string CommandId { get; }

        IExecutableTask GetExecutableTask();

        object GetTaskInput(object parentInput = null);

        object GetTaskResult(object executionContext = null);

        Task Validate();
    }
}
