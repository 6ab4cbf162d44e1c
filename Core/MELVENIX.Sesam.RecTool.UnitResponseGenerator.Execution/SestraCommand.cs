/*
 * Runs Sestra as a hidden process with no extra arguments and logs an error when the task faults.
 * Each call to GetExecutableTask builds a new task and attaches the fault handler to it.
 */
using System.Diagnostics;
using MELVENIX.Sesam.Commons.SesamCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

public class SestraCommand : SesamWorkerCommand<SesamExecutableContext>
{
    public ILogger Logger { get; }

    public SestraCommand(ILogger logger)
    {
        Arguments = string.Empty;
        Logger = logger;
    }

    public override IExecutableTask GetExecutableTask()
    {
        var task = new SesamExecutableTask<SesamExecutableContext>
        {
            Application = "Sestra",
            DefaultExecutableName = "sestra.exe",
            IgnoreApplicationExitCode = false,
            TaskWindowStyle = ProcessWindowStyle.Hidden
        };
        task.TaskStatusChanged += Task_TaskStatusChanged;
        return task;
    }

    private void Task_TaskStatusChanged(TaskStatusEvent obj)
    {
        // Only faulted events are handled; other status changes pass silently.
        if (obj.EventType != TaskProgressEventType.TaskFaulted) 
            return;

        var stepContext = (SesamExecutableContext)obj.Context;
        var task = (SesamExecutableTask<SesamExecutableContext>)obj.Task;
        // The null-conditional call means a command built without a logger skips logging instead
        // of throwing.
        Logger?.LogError(
            $"{task.Application} failed during execution. More details in the execution folder {stepContext.WorkingDirectory}. Message: {obj.Message}."
        );
    }
}
