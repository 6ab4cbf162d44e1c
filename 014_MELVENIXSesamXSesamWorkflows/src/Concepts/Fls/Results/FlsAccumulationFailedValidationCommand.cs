/*
 * Command whose task fails with an ArgumentException carrying the stored message, so a failed
 * accumulation validation stops execution with that text. A null or empty message lets the task
 * finish without doing anything. Task input is always a fresh empty object, and the task result is
 * always null.
 */
using OBBEBEX.One.TaskExecution.ExecutionModel;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results;
public class FlsAccumulationFailedValidationCommand : WorkerCommand
{
    private readonly string _errorMessage;

    public FlsAccumulationFailedValidationCommand(string errorMessage)
    {
        _errorMessage = errorMessage;
    }

    public override IExecutableTask GetExecutableTask()
    {
        var task = new FlsAccumulationFailedValidationTask(_errorMessage);

        return task;
    }

    public override object GetTaskInput(object? parentInput = null)
    {
        return new();
    }

    public override object? GetTaskResult(object? executionContext = null)
    {
        return null;
    }

    private class FlsAccumulationFailedValidationTask : IExecutableTask
    {
        private readonly string _errorMessage;

        public FlsAccumulationFailedValidationTask(string errorMessage)
        {
            _errorMessage = errorMessage;
        }

        public void Execute(IScope scope, object? context)
        {
            // An empty message is the only way to get through this task without an error.
            if(!string.IsNullOrEmpty(_errorMessage))
            {
                throw new ArgumentException(_errorMessage);
            }
        }
    }
}
