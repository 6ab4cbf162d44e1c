using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Sesam.Commons.ConceptCore;
using static GALDALOR.Sesam.Commons.ConceptCore.CompositeActivity;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{
    /// <summary>
    /// Per-case command that shows task progress and status on the RunTableRow passed as its Input
    /// context.
    /// </summary>
    public class RunCompositeExecutableCommand : CompositeExecutableCommand
    {
        public RunCompositeExecutableCommand(params IExecutableCommand[] commands) : base(commands)
        {
        }

        public override IExecutableTask GetExecutableTask()
        {
            // Call the base method to maintain its current behavior.
            var task = base.GetExecutableTask();
            ExecutableConceptContext input = Input as ExecutableConceptContext;

            // Clear log and progress before execution run.
            if (input is ExecutableConceptContext)
            {
                RunTableRow row = input.ExecutionContext as RunTableRow;
                if (null != row)
                {
                    // Resets the row before it is scheduled, so earlier results do not appear as
                    // current.
                    row.Progress = 0.ToString();
                    row.Log = "Not started.";
                    row.ResultsHyperlinkText = string.Empty; // Clear results link when run is not finished
                }
            }

            // Check if task is MonitorAndControl to get more detailed info about what's going on
            if (task is IExecutableTaskMonitorAndControl monitorTask)
            {
                // Run .NotifyProgress when events happen, 
                // where ctx is the context set by the .Input property of this command.
                monitorTask.NotifyProgress(new TaskProgressNotification((_, ctx, state, progress, message, _) =>
                {
                    var input = (ctx as ExecutableConceptContext);
                    if (null == input)
                    {
                        return;
                    }

                    RunTableRow row = input.ExecutionContext as RunTableRow;
                    if (null == row)
                    {
                        return;
                    }

                    switch (state)
                    {
                        case TaskProgressEventType.TaskStarted:
                        case TaskProgressEventType.TaskCompleted:
                        case TaskProgressEventType.TaskCanceled:
                            row.ResultsHyperlinkText = string.Empty;
                            break;
                        default:
                            row.ResultsHyperlinkText = "Open Folder"; // Enable results link for the other states.
                            break;
                    }
                    row.ExecutionStatus = state;

                    // Replaces the link text set by the switch above; the switch's value never
                    // survives.
                    row.ResultsHyperlinkText = RunTableRow.GetResultsHyperlinkText(state);
                    // Progress is a fraction, e.g. 0.4215 is shown as "42.150%".
                    row.Progress = $"{(progress * 100):F3}%";

                    var infix = string.IsNullOrWhiteSpace(message) ? "." : " - ";

                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        row.LastMessage = message;
                    }

                    var finalMessage = message;
                    if (state == TaskProgressEventType.TaskFaulted)
                    {
                        // A fault shows the last non-empty message seen, because the fault event
                        // itself may carry none.
                        finalMessage = row.LastMessage;
                        infix = " - ";
                    }
                    // E.g. a Started state with no message logs "Started."; Faulted with "disk
                    // full" logs "Faulted - disk full".
                    row.Log = (state.ToString().Replace("Task", string.Empty) + infix + finalMessage).Trim();
                }));
            }

            // Return the task.
            return task;
        }
    }
}
