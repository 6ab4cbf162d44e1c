/*
 * Sets up a clean execution folder for nodal unit loads and writes one unit load per internal
 * node. The task deletes and recreates the folder, copies the FEM input files into it, then sorts
 * the node numbers and writes them through a SIF writer. The sorted array is also stored in the
 * shared response database. Any failure is logged with the folder and rethrown.
 */
using System;
using System.IO;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using Microsoft.Extensions.Logging;
using static MELVENIX.Sesam.RecTool.DirectoryExtensions;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

public class PrepNodalLoadsCommand(SharedContext context) : WorkerCommand
{
    public override IExecutableTask GetExecutableTask()
    {
        return new PrepExecutionEnvironmentTask();
    }

    public override object GetTaskInput(object parentInput = null)
    {
        return context;
    }

    public override object GetTaskResult(object executionContext = null)
    {
        return null;
    }

    private class PrepExecutionEnvironmentTask : ExecutableTaskBase<SharedContext>
    {
        protected override void ExecuteTask(IScope scope, SharedContext sharedContext)
        {
            NodalLoadContext ctx = sharedContext.NodalLoadContext;

            try
            {
                // Deleting first means files from an earlier run cannot mix with this one.
                ctx.ExecutionFolder.DeleteFolder();
                Directory.CreateDirectory(ctx.ExecutionFolder);
                ctx.InputFolder.CopyFemFilesFromDirectory(ctx.ExecutionFolder, ctx.RemoveLoads, "WADAM1.FEM");

                // This check runs only after the folder has been reset and files copied, so a null
                // list still leaves a prepared folder behind.
                if (ctx.InternalNodeNumbers == null)
                {
                    throw new ApplicationException("Cannot determine nodes ids for unit load writer.");
                }

                using (SIFUnitLoadWriter unitLoadWriter = new SifUnitLoadWriterFactory(ctx).InitSifUnitLoadWriter())
                {
                    // Sorting happens in place, so the context and the response database share one
                    // sorted array; for example [7, 3, 5] becomes [3, 5, 7] in both.
                    Array.Sort(ctx.InternalNodeNumbers);
                    unitLoadWriter.WriteUnitNodalLoads(ctx.InternalNodeNumbers);
                    sharedContext.ResponseDatabase.InternalNodeNumbers = ctx.InternalNodeNumbers;
                }
            }
            catch (Exception e)
            {
                string message =
                    $"Failed preparing point unit loads in {ctx.ExecutionFolder} folder. Error message: {e.Message}";
                ctx.Logger.LogError(message);
                throw;
            }
        }
    }
}
