// The interface of the commands; used by TaskExecutionService and the activities and executable
// concepts of the concept core.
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
