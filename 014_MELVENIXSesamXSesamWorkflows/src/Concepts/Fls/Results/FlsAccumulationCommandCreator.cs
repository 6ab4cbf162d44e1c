/*
 * Assembles the sequential command chain that accumulates fatigue damage for one FLS check: a
 * validation step, a copy of the capacity model, filling a load-case template from the DLC rows, a
 * SesamCore generate-input call and a SesamCore accumulate call. All working files live in the
 * accumulation's physical folder, while the source capacity model is resolved from the workspace
 * startup directory. The generate-input step writes accumulation-input.json, which the accumulate
 * step then reads by file name from that same folder, so the order of the composite list matters.
 */
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.Commons.SesamCommands.SesamCore;
using MELVENIX.SesamX.SesamWorkflows.Commands.CopyFile;
using MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.ExecutionModel;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using MELVENIX.SesamX.SesamWorkflows.Utilities;
using QuantityTypes.Extensions;
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results;

public class FlsAccumulationCommandCreator
{
    /// <summary>
    /// Name the capacity model takes once copied into the accumulation folder.
    /// </summary>
    public static readonly string CapacityModelFileName = "capacity-model.json";

    /// <summary>
    /// Supplies the run type, probability mode, selection flag, years of accumulation and the
    /// physical folder that all generated paths are built under.
    /// </summary>
    private FlsResultsAccumulation _flsResultsAccumulation;

    /// <summary>
    /// Initializes a new instance of the <see cref="FlsAccumulationCommandCreator" /> class with specified <see cref="FlsResultsAccumulation" />
    /// </summary>
    /// <param name="flsResultsAccumulation">The fls results accumulation.</param>
    public FlsAccumulationCommandCreator(FlsResultsAccumulation flsResultsAccumulation)
    {
        _flsResultsAccumulation = flsResultsAccumulation;
    }


    private static string SesamCoreAccumulationGenerateInputCommand => "accumulation generate-input ";
    private static string SesamCoreAccumulateCommandName => "accumulation accumulate";

    /// <summary>
    /// Creates a single composite command to perform the complete FLS accumulation process.
    /// Execution is operated sequentially
    /// </summary>
    /// <param name="workspaceStartupDirectory">The workspace startup directory.</param>
    /// <param name="flsCheck">The fls check.</param>
    /// <param name="dlcs">Array of <see cref="RunTableRow" /> representing the list of complete DLCs.</param>
    /// <returns></returns>
    public IExecutableCommand CreateAccumulationCommand(string workspaceStartupDirectory, FlsCheck flsCheck, List<RunTableRow> dlcs, string warningMessage)
    {
        // Setup workspace paths
        var workspacePathBuilderAbsolutePath = PathBuilder.CreateAbsolutePathBuilder(_flsResultsAccumulation.GetPhysicalPath());
        // The accumulation folder is the working directory for both SesamCore calls; template.csv
        // is written here by the fill step and read back by generate-input as its -lcd file.
        var absolutePath = workspacePathBuilderAbsolutePath.ToPath();
        var templateFilePath = workspacePathBuilderAbsolutePath.Combine("template.csv").ToPath();

        var fillTemplateCommand = new FillTemplateCommand(templateFilePath, dlcs, flsCheck.Name, _flsResultsAccumulation.FatigueRunType);

        // Create copy command for capacity model file
        var globalWorkspacePathBuilder = PathBuilder.CreateAbsolutePathBuilder(workspaceStartupDirectory);
        // Screening runs take the capacity model file from the screening model and all other run
        // types from the hotspot model; the file name is joined to the startup directory.
        var modelPath = GetModelFilePath(flsCheck, globalWorkspacePathBuilder);
        CopyFilesCommand copyModelCommand = CreateCopyModelCommand(workspacePathBuilderAbsolutePath, modelPath);

        // Update the SesamCore commands to use file paths
        var accInputfilePath = workspacePathBuilderAbsolutePath.Combine("accumulation-input.json").ToPath();

        // Placed first in the sequence, so it runs before any file is copied or generated.
        var altTelementsCommand = new FlsResultsAccumulationValidationCommand(flsCheck, _flsResultsAccumulation, dlcs, warningMessage);
        // The model path under the startup directory is passed as the capacity model;
        // GetAccumulationGenerateInputOptions emits it as -cm only for Screening runs and throws
        // there if it is empty.
        var generateAccInputCommand = CreateGenerateInputCommand(templateFilePath, accInputfilePath, modelPath, absolutePath);
        var generateAccCommand = CreateAccumulationCommand(
            absolutePath,
            accInputfilePath);

        // RunSequentially keeps the listed order, so the template and accumulation-input.json
        // exist before the steps that read them.
        var accumulationCommands = new CompositeExecutableCommand
        {
            ExecutableCommands = [altTelementsCommand, copyModelCommand, fillTemplateCommand, generateAccInputCommand, generateAccCommand],
            RunSequentially = true,
            FetchInput = true,
        };
        return accumulationCommands;
    }

    private static CopyFilesCommand CreateCopyModelCommand(PathBuilder workspacePathBuilder, string modelPath)
    {
        // One source-to-destination pair: the resolved model file to capacity-model.json inside
        // the accumulation folder.
        var copyModelCommand = new CopyFilesCommand();
        var destinationCapacityModelPath = workspacePathBuilder.Combine(CapacityModelFileName).ToPath();
        copyModelCommand.SourceDestinationDictionary.Add(modelPath, destinationCapacityModelPath);
        return copyModelCommand;
    }

    private string GetModelFilePath(FlsCheck flsCheck, PathBuilder globalWorkspacePathBuilder)
    {
        if (_flsResultsAccumulation.FatigueRunType == FatigueRunType.Screening)
        {
            return globalWorkspacePathBuilder.Combine(flsCheck.ScreeningModel.Value?.CapacityModelFileName).ToPath();
        }

        return globalWorkspacePathBuilder.Combine(flsCheck.HotspotModel.Value?.CapacityModelFileName).ToPath();
    }

    private SesamCoreCommand CreateGenerateInputCommand(
        string templateFilePath,
        string accumulationInputFilePath,
        string screeningModelPath,
        string workDirectory)
    {
        // Arguments holds the whole command line, the subcommand text whose trailing space
        // separates it from the options, e.g. -t HotSpotPlate -m <mode> -lcd "...template.csv" -at
        // 20 -o "...accumulation-input.json"; a non-zero exit code is not ignored.
        return new SesamCoreCommand
        {
            Arguments =
                SesamCoreAccumulationGenerateInputCommand
                + FlsAnalysisOptionsExtensions.GetAccumulationGenerateInputOptions(
                    new AccumulationGenerateInputOptions(
                        _flsResultsAccumulation.FatigueRunType,
                        _flsResultsAccumulation.ProbabilityMode,
                        templateFilePath,
                        accumulationInputFilePath,
                        _flsResultsAccumulation.SumOccurrencesForSelectedOnly,
                        screeningModelPath,
                        _flsResultsAccumulation.YearsOfAccumulation)),
            WorkingDirectory = workDirectory,
            IgnoreApplicationExitCode = false,
        };
    }

    private static SesamCoreCommand CreateAccumulationCommand(
        string workDirectory,
        string inputFilePath)
    {
        // Unlike the generate-input step, command name and options are set separately; options
        // come out empty since compact is false and no output path is given, and InputFileName
        // carries only the file name, with the working directory being the folder where
        // generate-input wrote that file.
        return new SesamCoreCommand
        {
            Command = SesamCoreAccumulateCommandName,
            Options = FlsAnalysisOptionsExtensions.GetAccumulationOptions(compact: false, outputFilePath: null),
            WorkingDirectory = workDirectory,
            InputFileName = Path.GetFileName(inputFilePath),
            IgnoreApplicationExitCode = false,
        };
    }
}
