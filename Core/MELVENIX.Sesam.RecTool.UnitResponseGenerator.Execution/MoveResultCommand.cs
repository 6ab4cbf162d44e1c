using System.IO;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

/// <summary>
/// Moves the result file the solver wrote for the analysis, &lt;Prefix&gt;R&lt;SuperElementNumber&gt;.SIN (.SIF when
/// formatted), from the execution folder to the output folder as &lt;Prefix&gt;&lt;OutputFileName&gt;R&lt;SuperElementNumber&gt;.SIN
/// (.SIF), the names the precompute folder is searched for (e.g. DiR1.SIN, UnitNodalR1.SIN).
/// </summary>
public class MoveResultCommand(UnitResponseExecutionContext context, string outputFolder) : WorkerCommand
{
    public override IExecutableTask GetExecutableTask() => new MoveResultTask(outputFolder);

    public override object GetTaskInput(object parentInput = null) => context;

    private class MoveResultTask(string outputFolder) : ExecutableTaskBase<UnitResponseExecutionContext>
    {
        protected override void ExecuteTask(IScope scope, UnitResponseExecutionContext context)
        {
            string extension = context.Formatted ? ".SIF" : ".SIN";
            string result = Path.Combine(context.ExecutionFolder, context.Prefix + "R" + context.SuperElementNumber + extension);
            if (!File.Exists(result))
            {
                throw new FileNotFoundException($"No results of the {context.OutputFileName} analysis: {result} was not written.", result);
            }
            File.Move(result, Path.Combine(outputFolder, context.Prefix + context.OutputFileName + "R" + context.SuperElementNumber + extension), true);
        }
    }
}
