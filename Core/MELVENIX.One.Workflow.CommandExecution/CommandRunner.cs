// Runs a command's task as one job; used by the unit-response generator's CommandsGenerator.
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution;
using OBBEBEX.One.TaskExecution.ExecutionModel.Core;

namespace MELVENIX.One.Workflow.CommandExecution
{
    /// <summary>
    /// Runs a command's task as one job on the task processors of 106 (as many as given) and passes each job event
    /// on (a failure as the fault of a task, logged when nobody handles the events); disposing it stops the processors.
    /// </summary>
    public sealed class CommandRunner : IDisposable
    {
        private readonly ILogger logger;
        private readonly TaskExecutionClient client = new();

        public CommandRunner(int numberOfProcessors, ILogger logger)
        {
            this.logger = logger;
            TaskProcessor.Count = numberOfProcessors;
            TaskProcessor.Start();
        }

        public event Action<TaskExecutionEvent> ExecutionEvent;

        /// <summary>Runs the command on the input it builds from <paramref name="input"/>; ends when the job completes or fails.</summary>
        public Task ExecuteAsync(string jobName, IExecutableCommand command, object input, CancellationToken token)
        {
            var job = new TaskExecutionJob(command.GetExecutableTask(), command.GetTaskInput(input), TaskExecutionJob.DefaultPriority, false) { JobName = jobName };
            job.AddCallback(e =>
            {
                if (e.JobHasFailed)
                {
                    // The job fails when one of the command's tasks faults: handed on as that fault, with its error.
                    e = TaskExecutionEvent.New(e.JobId, TaskExecutionEventType.TaskFaulted, e.JobState, e.Message);
                    e.ErrorInfo = job.CurrentErrorInfo;
                    if (ExecutionEvent == null) logger.LogError(e.Message);
                }
                ExecutionEvent?.Invoke(e);
            });
            client.QueueJob(job, false);
            return Task.Run(() => client.WaitForEvent(job, e => e.JobHasCompleted || e.JobHasFailed, false), token);
        }

        public void Dispose() => TaskProcessor.TerminateAsync(false).Wait();
    }
}
