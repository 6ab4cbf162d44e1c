/*
 * Builds the modified Wadam input for unit pressure components. The task resets the execution
 * folder, copies FEM files, and reads depth count, HDB and tank flags and a hydro pressure
 * coefficient from the input Wadam file. It then rewrites that file through one or two temporary
 * files, picking a diffraction path or a prescribed-motion path by IdofId, and writes the final
 * result into the execution folder. Unlike the nodal and line commands, the task input is the
 * pressure context itself, not the shared context.
 */
using System;
using System.IO;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

public class PrepPressureLoadsCommand(PressureLoadContext context) : WorkerCommand
{
    /// <summary>
    /// Logged when the Wadam file has tank data but no HDB data.
    /// </summary>
    public const string WarningNoTank =
        "Wadam tank pressure requested (HYDLIF), but no tank information was provided (HYDTDENS)";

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

    private class PrepExecutionEnvironmentTask : ExecutableTaskBase<PressureLoadContext>
    {
        protected override void ExecuteTask(IScope scope, PressureLoadContext context)
        {
            try
            {
                context.ExecutionFolder.DeleteFolder();
                Directory.CreateDirectory(context.ExecutionFolder);
                context.InputFolder.CopyFemFilesFromDirectory(context.ExecutionFolder, context.RemoveLoads,
                    context.InWadamFilePath);

                (int depths, bool hasHDB, bool hasTank, int hydroPressureCoef) = WadamInputFileWriter.ReadWadamFileStats(context.InWadamFilePath);
                if (!hasHDB && hasTank)
                {
                    context.Logger.LogWarning(WarningNoTank);
                }

                // Depth coefficients are used only when both HDB and tank data exist and tanks are
                // not excluded; for example hasHDB true, hasTank true, ExcludeTanks false gives
                // true.
                bool depthCoefficient = (hasHDB && hasTank && !context.ExcludeTanks);

                // GetTempFileName creates an empty file and returns its path; it is the input to
                // the final rewrite step.
                var wadamPrePressureFile = Path.GetTempFileName();
                // An IdofId of 0 selects the diffraction case; any other value selects prescribed
                // motions.
                if (context.IdofId == 0)
                {
                    WadamInputFileWriter.ModifyWadamFileDiffractionLoads(context.InWadamFilePath, wadamPrePressureFile,
                        context.Formatted, depthCoefficient);
                }
                else
                {
                    var wadamTemp = Path.GetTempFileName();

                    WadamInputFileWriter.ModifyWadamFileHeadForPrescribedMotions(context.InWadamFilePath, wadamTemp,
                        context.Formatted, depthCoefficient);
                    // The tail step reads the head step's output and needs the depth count read
                    // earlier.
                    WadamInputFileWriter.ModifyWadamFileTailForPrescribedMotions(wadamTemp, wadamPrePressureFile,
                        context.IdofId, depths);
                }

                // This last step writes to OutWadamFilePath and applies the Radiation flag, which
                // depends on IdofId.
                WadamInputFileWriter.ModifyWadamFileDateAndAdjustForRadiation(wadamPrePressureFile,
                    context.OutWadamFilePath, hydroPressureCoef, new FileUpdateTracker(context.Host), context.Radiation);
            }
            catch (Exception e)
            {
                string message =
                    $"Failed preparing unit pressure components in {context.ExecutionFolder} folder. Error message: {e.Message}";
                context.Logger.LogError(message);
                throw;
            }
        }
    }
}
