using System.Collections.Generic;
using System.IO;
using System.Linq;

using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;

using MELVENIX.Sesam.Commons.SesamCommands.SesamCore;

using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

using GALDALOR.Sesam.Commons.ConceptCore;

using MELVENIX.SesamX.SesamWorkflows.Commands.CopyFile;

using MELVENIX.SesamX.SesamWorkflows.Commands.CreateDirectories;

using MELVENIX.SesamX.SesamWorkflows.Commands.CreateWadamFileCommand;

using MELVENIX.SesamX.SesamWorkflows.Commands.InputFile;

using MELVENIX.SesamX.SesamWorkflows.Enums;

using GALDALOR.HydroD.Analysis;

using GALDALOR.HydroD.HydroModeling;

using GALDALOR.HydroD.HydroModeling.ElementModel;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{
    /// <summary>
    /// Provides helper methods for executing precompute operations including command generation,
    /// WADAM file creation, and unit-response calculations.
    /// </summary>
    public static class PrecomputeExecutionHelper
    {
        /// <summary>
        /// Gets the complete execution command for a precompute operation, including all necessary
        /// commands for directory creation, file copying, WADAM file creation, and input file generation.
        /// </summary>
        /// <param name="precompute">The precompute concept containing the analysis configuration.</param>
        /// <param name="generateInputFiles">If true, generates all necessary input files (directories, WADAM file, input file).
        /// If false, only executes the concept.</param>
        /// <param name="executeConcept">If true, executes the concept after generating inputs.
        /// If false, only generates the input files.</param>
        /// <returns>A composite executable command containing all required steps for the precompute operation.</returns>
        public static IExecutableCommand GetExecutionCommand(Precompute precompute, bool generateInputFiles = true, bool executeConcept = true)
        {
            // Directory creation, file copy, the WADAM file and the option file all target paths
            // under this folder, and the solver runs from here, so every step shares one working
            // root.
            string? physicalPath = precompute.GetPhysicalPath();
            List<IExecutableCommand> commands = [];

            if (generateInputFiles)
            {
                // The order matters because the steps run in sequence: the directories must exist
                // before files are copied into the input folder and before the WADAM and option
                // files are written there.
                commands.Add(GetCreateDirectoriesCommand(precompute));
                commands.Add(GetCopyFilesCommand(precompute));
                commands.Add(GetCreateWadamFileCommand(precompute));
                commands.Add(new InputFileCommand()
                {
                    WorkingDirectory = physicalPath,
                    Specification = GetPrecomputeOptions(precompute)
                });
            }

            if (executeConcept)
            {
                // IgnoreApplicationExitCode is false, so a nonzero solver exit code is treated as
                // a failure of the composite command rather than being passed over.
                commands.Add(new SesamCoreCommand()
                {
                    Command = $"precompute unit-response-json",
                    Options = string.Empty,
                    WorkingDirectory = physicalPath,
                    IgnoreApplicationExitCode = false,
                });
            }

            // If both flags are false, the composite has no steps and running it does nothing.
            return new CompositeExecutableCommand()
            {
                ExecutableCommands = [.. commands]
            };
        }

        /// <summary>
        /// Gets the command to create the necessary directories for the precompute operation.
        /// This includes the input, output, and execute directories.
        /// </summary>
        /// <param name="precompute">The precompute concept containing directory configuration.</param>
        /// <returns>An executable command to create the required directories.</returns>
        public static IExecutableCommand GetCreateDirectoriesCommand(Precompute precompute)
        {
            List<string> directories =
            [
                precompute.GetInputDirectoryPath(),
                precompute.GetOutputDirectoryPath(),
                precompute.GetExecuteDirectoryPath(),
            ];

            // CreateParentDirectories is set so that the three subfolders can be created even when
            // the concept's own physical folder does not exist yet.
            return new CreateDirectoriesCommand()
            {
                DirectoryPaths = directories,
                CreateParentDirectories = true
            };
        }

        /// <summary>
        /// Gets the command to create the WADAM input file needed for the precompute operation.
        /// </summary>
        /// <param name="precompute">The precompute concept containing analysis parameters.</param>
        /// <returns>A command to create the WADAM file with the configured analysis settings.</returns>
        public static CreateWadamFileCommand GetCreateWadamFileCommand(Precompute precompute)
        {
            // The same analysis object supplies both the file data and its context, so the two
            // always describe one configuration.
            WadamAnalysis wadamAnalysis = CreateWadamAnalysis(precompute);

            return new CreateWadamFileCommand
            {
                FilePath = Path.Combine(precompute.GetInputDirectoryPath(), WadamAnalysis.WadamInputFileName),
                WadamAnalysisData = wadamAnalysis,
                WadamAnalysisContext = wadamAnalysis.GetWadamAnalysisContext()
            };
        }

        /// <summary>
        /// Creates a WADAM analysis object configured from the precompute settings.
        /// Includes all necessary parameters for loading, structure models, and calculation options.
        /// </summary>
        /// <param name="precompute">The precompute concept containing analysis configuration.</param>
        /// <returns>A configured WadamAnalysis ready for use in the precompute workflow.</returns>
        public static WadamAnalysis CreateWadamAnalysis(Precompute precompute)
        {
            // ExecuteAnalysis is false because this object only describes the WADAM input file;
            // the solver run is a separate step started by GetExecutionCommand.
            WadamAnalysis wadamAnalysis = new WadamAnalysis()
            {
                HydroModel = precompute.HydroModel,
                LoadingCondition = precompute.LoadingCondition,
                EnvironmentCondition = precompute.FrequencyDomainCondition.Value,
                StructureModel = precompute.StructuralElementModel,
                LoadTransfer = true,
                ExecuteAnalysis = false,
                ToleranceWaterline = (0.5).Percent(),
                ToleranceCOG = (0.5).Percent(),
                CharacteristicLength = (100).Meter(),
                PanelPlateOutOfPlaneTolerance = (0.8).Percent(),
                PanelToPlateAngularDifference = (20).Degree(),
                LoadTransferIncludeStaticLoad = true,
                LoadTransferIncludeStaticGravity = true,
                LoadTransferIncludeFluctuatingGravity = true,
                LoadTransferIncludeInertia = true,
                LoadTransferIncludeFluctuatingPressure = true,
                MaxMatrixSize = 50000,
                PrintType = GALDALOR.HydroD.Analysis.Wadam.PrintType.GeneralSystem,
                CalculateDriftForces = false,
                PressureOrControlSurfaceIntegration = true,
                DiscardMorisonModel = precompute.HydroModel.Value?.HasMorisonModel() == true
            };

            return wadamAnalysis;
        }

        /// <summary>
        /// Gets an array of cross-section numbers from the Morison model that can be used
        /// for unit response calculations. Only includes sections with Morison2D properties.
        /// </summary>
        /// <param name="precompute">The precompute concept containing the hydro model.</param>
        /// <returns>Array of section numbers, or empty array if Morison model is not available.</returns>
        public static int[] GetMorisonSectionNumbers(Precompute precompute)
        {
            if (IsMorisonModelAvailable(precompute))
            {
                // Sections without a Morison2D property are left out, so a Morison model that has
                // no such sections gives an empty array, the same as having no model.
                return ((HydroModel)precompute.HydroModel.Value).GetMorisonModel().Sections.Where(p => p.Morison2DProperty.HasValue).Select(p => p.SectionNumber).ToArray();
            }

            return [];
        }

        private static bool IsMorisonModelAvailable(Precompute precompute)
        {
            // Both conditions must hold: the user option alone is not enough if the hydro model is
            // null or has no Morison model.
            return precompute.UseExternalNodesFromMorison &&
                   (precompute.HydroModel.Value?.HasMorisonModel() ?? false);
        }

        /// <summary>
        /// Gets the unit-response options for the precompute operation.
        /// Configures all parameters needed for the unit-response calculations
        /// including file paths, node numbers, and execution options.
        /// </summary>
        /// <param name="precompute">The precompute concept containing analysis configuration.</param>
        /// <returns>A configured UnitResponseGeneratorOptions object ready for calculation execution.</returns>
        public static UnitResponseGeneratorOptions GetPrecomputeOptions(Precompute precompute)
        {
            string inputDirectoryPath = precompute.GetInputDirectoryPath();
            // The FEM path points at the copy in the input folder, not the workspace file;
            // GetCopyFilesCommand places it there under the same file name.
            string structuralFileName = Path.GetFileName(precompute?.StructuralElementModel.Value?.GetModelInfo());
            string femPath = Path.Combine(inputDirectoryPath, structuralFileName);
            // For OutputType.None only Off is requested; otherwise Binary is requested together
            // with Off.
            var outputFormat = precompute?.OutputType == OutputType.None
                ? new[] { OutputFormat.Off }
                : new[] { OutputFormat.Binary, OutputFormat.Off };

            UnitResponseGeneratorOptions options = new()
            {
                FemPath = femPath,
                InputPath = inputDirectoryPath,
                ExecutePath = precompute.GetExecuteDirectoryPath(),
                OutputPath = precompute.GetOutputDirectoryPath(),
                CrossSectionTypes = GetMorisonSectionNumbers(precompute),
                Nodes = GetMorisonModelNodes(precompute),
                IsParallel = precompute?.ExecutionOption == ExecutionOption.Parallel,
                MaxDegreeOfParallelism = precompute.MaxProcesses,
                SimaForcePath = GetSimaForcePath(precompute),
                BladedPosPath = GetBladedPosPath(precompute),
                IsFormatted = precompute.OutputType == OutputType.Sif,
                OutputFormats = outputFormat,
                RunOptions = GetRunOptions(precompute)
            };

            return options;
        }

        /// <summary>
        /// Gets the command to copy required files from their original location
        /// to the appropriate directories for precompute execution, including FEM files and MainModelFiles.
        /// </summary>
        /// <param name="precompute">The precompute concept containing file references and destinations.</param>
        /// <returns>A command to copy all necessary files for the precompute operation.</returns>
        public static CopyFilesCommand GetCopyFilesCommand(Precompute precompute)
        {
            // Files are read from their absolute workspace paths but copied flat into the input
            // folder, keyed by file name only.
            WorkspaceBase workspace = precompute.GetWorkspace()!;
            string inputDir = precompute.GetInputDirectoryPath();

            IEnumerable<string>? femFiles = precompute.StructuralElementModel.Value.GetFiles(includeSubmodels: false);
            IHydroModel hydroModel = precompute.HydroModel.Value;
            IEnumerable<string>? mainModelFiles = [];

            // The panel model's element files are copied only when a panel model exists; otherwise
            // only the structural FEM files are copied.
            if (hydroModel.HasPanelModel())
            {
                mainModelFiles = ((HydroModel)hydroModel).GetPanelModel().ElementModel.Value?.GetFiles(includeSubmodels: false)
                                 ?? [];
            }

            // Distinct removes paths listed by both models. ToDictionary still throws if two
            // distinct entries resolve to the same absolute source path.
            var sourceDestinationDictionary = femFiles
                .Concat(mainModelFiles).Distinct()
                .ToDictionary(
                    file => workspace.GetAbsolutePath(file),
                    file => Path.Combine(inputDir, Path.GetFileName(file))
                );

            return new CopyFilesCommand()
            {
                SourceDestinationDictionary = sourceDestinationDictionary
            };
        }

        private static int[] GetMorisonModelNodes(Precompute precompute)
        {
            if (!IsMorisonModelAvailable(precompute))
            {
                return [];
            }

            // A node shared by several pressure-area elements is listed once.
            return [.. (((HydroModel)precompute.HydroModel.Value).GetMorisonModel().PressureAreaElements.Select(p => p.NodeNumber).Distinct())];
        }

        private static string? GetSimaForcePath(Precompute precompute)
        {
            // Returns null when the checker is off, so the options carry no force file.
            if (!precompute.UseSimaForceChecker)
            {
                return null;
            }

            WorkspaceBase workspace = precompute.GetWorkspace()!;
            return workspace.GetAbsolutePath(precompute.SimaForceFile);
        }

        private static string? GetBladedPosPath(Precompute precompute)
        {
            // Returns null unless a Bladed position file was selected.
            if (!precompute.FromBladedPosFile)
            {
                return null;
            }

            WorkspaceBase workspace = precompute.GetWorkspace()!;
            return workspace.GetAbsolutePath(precompute.PosFile);
        }

        /// <summary>
        /// Gets the analysis run options based on the selected calculation types in the precompute concept.
        /// Supports both comprehensive analysis (all options) and selective analysis types.
        /// </summary>
        /// <param name="precompute">The precompute concept containing calculation type selections.</param>
        /// <returns>An array of RunOptions representing the selected analysis calculations.</returns>
        public static RunOptions[] GetRunOptions(Precompute precompute)
        {
            // When All is set, it replaces the individual selections, so the separate flags are
            // not read.
            if (precompute.All)
            {
                return [RunOptions.All];
            }

            // If no flag is set, an empty array is returned.
            List<RunOptions> options = [];

            AddRunOptionIfEnabled(options, RunOptions.UnitNodalResponse, precompute.UnitNodalResponse);
            AddRunOptionIfEnabled(options, RunOptions.StaticAndUnitWaveResponse, precompute.StaticAndUnitWaveResponse);
            AddRunOptionIfEnabled(options, RunOptions.UnitMotionResponseTx, precompute.UnitMotionResponseTx);
            AddRunOptionIfEnabled(options, RunOptions.UnitMotionResponseTy, precompute.UnitMotionResponseTy);
            AddRunOptionIfEnabled(options, RunOptions.UnitMotionResponseTz, precompute.UnitMotionResponseTz);
            AddRunOptionIfEnabled(options, RunOptions.UnitMotionResponseRx, precompute.UnitMotionResponseRx);
            AddRunOptionIfEnabled(options, RunOptions.UnitMotionResponseRy, precompute.UnitMotionResponseRy);
            AddRunOptionIfEnabled(options, RunOptions.UnitMotionResponseRz, precompute.UnitMotionResponseRz);

            return [.. options];
        }

        private static void AddRunOptionIfEnabled(List<RunOptions> options, RunOptions option, bool isEnabled)
        {
            if (isEnabled)
            {
                options.Add(option);
            }
        }
    }

    /// <summary>
    /// Extension methods for Precompute concept path construction and file management.
    /// </summary>
    internal static class PrecomputeExtensions
    {
        /// <summary>
        /// Gets the complete path to the execute directory for the precompute operation.
        /// </summary>
        /// <param name="precompute">The precompute concept.</param>
        /// <returns>The absolute path to the execute directory.</returns>
        public static string GetExecuteDirectoryPath(this Precompute precompute)
        {
            return GetPath(precompute, "execute");
        }

        /// <summary>
        /// Gets the complete path to the input directory for the precompute operation.
        /// </summary>
        /// <param name="precompute">The precompute concept.</param>
        /// <returns>The absolute path to the input directory.</returns>
        public static string GetInputDirectoryPath(this Precompute precompute)
        {
            return GetPath(precompute, "input");
        }

        /// <summary>
        /// Gets the complete path to the JSON input file for the precompute operation.
        /// This file contains the configuration parameters for unit-response calculations.
        /// </summary>
        /// <param name="precompute">The precompute concept.</param>
        /// <returns>The absolute path to the JSON input file.</returns>
        public static string GetJsonInputFilePath(this Precompute precompute)
        {
            return Path.Combine(
                precompute.GetInputDirectoryPath(),
                precompute.GetInputJsonFileName()
            );
        }

        /// <summary>
        /// Gets the standard JSON input file name for the precompute operation.
        /// </summary>
        /// <param name="precompute">The precompute concept (unused but kept for API consistency).</param>
        /// <returns>The JSON input file name.</returns>
        public static string GetInputJsonFileName(this Precompute precompute)
        {
            // The name is fixed and does not depend on the concept, so every precompute writes the
            // same file name inside its own input folder.
            return "SesamCore_input.json";
        }

        /// <summary>
        /// Gets the complete path to the output directory for the precompute operation.
        /// </summary>
        /// <param name="precompute">The precompute concept.</param>
        /// <returns>The absolute path to the output directory.</returns>
        public static string GetOutputDirectoryPath(this Precompute precompute)
        {
            return GetPath(precompute, "output");
        }

        /// <summary>
        /// Constructs a complete path by combining the concept's physical path with a folder name.
        /// </summary>
        /// <param name="precompute">The precompute concept.</param>
        /// <param name="folderName">The name of the folder to append to the concept path.</param>
        /// <returns>The combined absolute path.</returns>
        private static string GetPath(GALDALOR.Sesam.Commons.ApplicationCore.IFileObject precompute, string folderName)
        {
            // Requires a physical path; all three subfolders (input, output, execute) sit directly
            // under it.
            return Path.Combine(precompute.GetPhysicalPath()!, folderName);
        }
    }
}
