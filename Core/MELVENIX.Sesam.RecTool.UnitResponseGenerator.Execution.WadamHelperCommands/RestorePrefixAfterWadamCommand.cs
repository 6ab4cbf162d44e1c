/*
 * Renames each listed file in the execution folder back to the prefix plus its name, which undoes
 * the renames of RemovePrefixBeforeWadamCommand. The list is passed as a Lazy so that it is read
 * only when the task executes.
 */
using System;
using System.IO;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution.WadamHelperCommands;

/// <summary>
/// Gives the models that <see cref="RemovePrefixBeforeWadamCommand"/> renamed their prefix back after Wadam ran.
/// </summary>
public class RestorePrefixAfterWadamCommand(string executionFolder, string prefix, Lazy<string[]> files) : WorkerCommand
{
    public override IExecutableTask GetExecutableTask() => new RestorePrefixTask(executionFolder, prefix, files);

    public override object GetTaskInput(object parentInput = null) => files;

    private class RestorePrefixTask(string executionFolder, string prefix, Lazy<string[]> files) : ExecutableTaskBase<Lazy<string[]>>
    {
        protected override void ExecuteTask(IScope scope, Lazy<string[]> _)
        {
            // Value is first evaluated here, at run time, so the list can come from a command that
            // ran earlier. An empty list moves nothing.
            foreach (var file in files.Value)
            {
                // With overwrite set to true, any existing file with the prefixed name is
                // replaced.
                File.Move(Path.Combine(executionFolder, file), Path.Combine(executionFolder, prefix + file), true);
            }
        }
    }
}
