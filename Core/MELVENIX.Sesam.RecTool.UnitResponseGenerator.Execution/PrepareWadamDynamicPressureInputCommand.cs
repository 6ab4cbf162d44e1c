/*
 * Prepares a Wadam dynamic pressure run. The task resets the execution folder, copies FEM files in
 * from the input folder, and then has a dynamic pressure writer, built on the source Wadam file,
 * set up the copy of that file inside the execution folder. No error is caught or logged here;
 * exceptions go straight to the caller.
 */
using System.IO;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using Microsoft.Extensions.Logging;
using static MELVENIX.Sesam.RecTool.DirectoryExtensions;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

internal class PrepareWadamDynamicPressureInputCommand(PressureExecutionContext executionContext) : WorkerCommand
{
    public override IExecutableTask GetExecutableTask()
    {
        return new PrepPressureTask();
    }

    public override object GetTaskInput(object parentInput = null)
    {
        return executionContext;
    }

    public override object GetTaskResult(object context = null)
    {
        return null;
    }

    private class PrepPressureTask : ExecutableTaskBase<PressureExecutionContext>
    {
        protected override void ExecuteTask(IScope scope, PressureExecutionContext context)
        {
            context.ExecutionFolder.DeleteFolder();
            Directory.CreateDirectory(context.ExecutionFolder);
            context.InputFolder.CopyFemFilesFromDirectory(context.ExecutionFolder, context.RemoveLoads,
                context.WadamFilePath);

            var writer = new WadamDynamicPressureInputWriter(context.WadamFilePath);
            // The target keeps only the source file name, so "in/WADAM1.FEM" is set up as
            // WADAM1.FEM in the execution folder.
            writer.SetupDynamicPressure(Path.Combine(context.ExecutionFolder, Path.GetFileName(context.WadamFilePath)),
                new FileUpdateTracker(context.Host));
        }
    }
}
