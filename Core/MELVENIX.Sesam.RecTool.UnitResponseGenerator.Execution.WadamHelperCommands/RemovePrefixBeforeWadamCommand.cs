using System.IO;
using System.Linq;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution.WadamHelperCommands;

/// <summary>
/// Wadam reads the models under their names without the model prefix: renames each &lt;prefix&gt;*.FEM of the
/// execution folder to the name without it. Its result is the list of the renamed files (their names without the
/// prefix), known once the command has run.
/// </summary>
public class RemovePrefixBeforeWadamCommand(string executionFolder, string prefix) : WorkerCommand
{
    private readonly string executionFolder = executionFolder;
    private readonly string prefix = prefix;
    private string[] renamedFiles = [];

    public override IExecutableTask GetExecutableTask() => new RemovePrefixTask();

    public override object GetTaskInput(object parentInput = null) => this;

    public override object GetTaskResult(object executionContext = null) => renamedFiles;

    private class RemovePrefixTask : ExecutableTaskBase<RemovePrefixBeforeWadamCommand>
    {
        protected override void ExecuteTask(IScope scope, RemovePrefixBeforeWadamCommand command)
        {
            if (string.IsNullOrEmpty(command.prefix))
            {
                return;
            }
            var models = Directory.GetFiles(command.executionFolder, command.prefix + "*.FEM").Select(Path.GetFileName).ToArray();
            foreach (var model in models)
            {
                File.Move(Path.Combine(command.executionFolder, model!), Path.Combine(command.executionFolder, model![command.prefix.Length..]), true);
            }
            command.renamedFiles = [.. models.Select(m => m![command.prefix.Length..])];
        }
    }
}
