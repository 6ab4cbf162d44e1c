/*
 * Prepares unit line loads for beams as a workflow command whose task reads the shared context.
 * The task gets beam ids ordered by cross-section type from the elements reader, writes a unit
 * line load for each through a SIF writer built from the line-loads context, then records those
 * ids in the response database. Errors are logged with the execution folder and rethrown.
 */
using System;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

internal class PrepLineLoadsCommand(SharedContext context, ElementsReader elementsReader) : WorkerCommand
{
    public override IExecutableTask GetExecutableTask()
    {
        // A new task is created per call, each holding the same elements reader.
        return new PrepExecutionEnvironmentTask(elementsReader);
    }

    public override object GetTaskInput(object parentInput = null)
    {
        // The whole shared context is the task input, so the task can both read the line-loads
        // settings and update the response database.
        return context;
    }

    public override object GetTaskResult(object executionContext = null)
    {
        // Results are not returned here; they are stored in the shared context's response
        // database.
        return null;
    }

    private class PrepExecutionEnvironmentTask(ElementsReader elementsReader) : ExecutableTaskBase<SharedContext>
    {
        protected override void ExecuteTask(IScope scope, SharedContext sharedContext)
        {
            LineLoadsContext ctx = sharedContext.LineLoadsContext;
            try
            {
                // The unit line loads of the beams are written before the writer is disposed into
                // the .FEM load file.
                using (SIFUnitLoadWriter unitLoadWriter = new SifUnitLoadWriterFactory(ctx).InitSifUnitLoadWriter())
                {
                    int[] beamIds = elementsReader.GetOrderedBeamIdsByCrossSectionTypes();
                    unitLoadWriter.WriteUnitLineLoads(beamIds);
                    // The same order used for writing loads is stored, so later steps can match
                    // results to beams by position.
                    sharedContext.ResponseDatabase.InternalElementNumbers = beamIds;
                }
            }
            catch (Exception e)
            {
                string message = $"Failed preparing line unit loads in {ctx.ExecutionFolder} folder. Error message: {e.Message}";
                ctx.Logger.LogError(message);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }
    }
}
