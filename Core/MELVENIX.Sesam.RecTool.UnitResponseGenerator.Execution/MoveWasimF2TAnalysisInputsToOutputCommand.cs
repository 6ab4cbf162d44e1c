using System.IO;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

/// <summary>
/// Moves the files Wadam wrote for the frequency-to-time analysis (<see cref="F2TAnalysisInputs"/>) from the execution
/// folder to the output folder.
/// </summary>
internal class MoveWasimF2TAnalysisInputsToOutputCommand(PressureExecutionContext context, string? outputFolder) : WorkerCommand
{
    public override IExecutableTask GetExecutableTask() => new MoveTask(outputFolder!);

    public override object GetTaskInput(object parentInput = null) => context;

    private class MoveTask(string outputFolder) : ExecutableTaskBase<PressureExecutionContext>
    {
        protected override void ExecuteTask(IScope scope, PressureExecutionContext context)
        {
            foreach (var file in F2TAnalysisInputs.WasimF2Tinputs)
            {
                File.Move(Path.Combine(context.ExecutionFolder, file), Path.Combine(outputFolder, file), true);
            }
        }
    }
}
