/*
 * Builds and configures a fatigue (FLS) check as a phased composite command. The pre-DLC phase
 * writes a template JSON input file, plus a journal (JNL) file when one is given. The DLC phase
 * writes per-DLC copies into a target folder, and post-processing runs validation and then
 * SesamCore there. The constructors wire the sub-commands into phases, but their paths and
 * specifications are set only later. AssignParameterValues must run first: it binds the concept
 * parameters and then recomputes every sub-command's directories, specifications and options from
 * the shared FlsAnalysisSpecificationProvider.
 */
using MELVENIX.One.Workflow.CommandModel.ParameterModel;
using MELVENIX.Sesam.Commons.SesamCommands.SesamCore;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.SesamX.SesamWorkflows.Commands.InputFile;
using MELVENIX.One.Workflow.CommandModel;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.ExecutionModel
{
    /// <summary>
    /// The phase order comes from PhasedCommandBuilder. The four public flags copy the execution
    /// options given at construction and cannot change afterwards.
    /// </summary>
    public class FlsCheckCommand : CompositeExecutableCommand
    {
        /// <summary>
        /// Names of this command's properties that AssignParameterValues binds from the parameter
        /// context, including the non-nullable StartTime and StopTime and the nullable load
        /// factors.
        /// </summary>
        private readonly string[] parametrizedPropertyNames =
            [
                "CoupledAnalysisFolder",
                "CoupledAnalysisFileName",
                "StartTime",
                "StopTime",
                "PermanentLoadFactor",
                "EnvironmentalLoadFactor",
                "ProbabilityOccurence",
                "WorkingDirectory"
            ];
        /// <summary>
        /// Variant with a journal file: the template JNL and its per-DLC copy join the JSON
        /// commands in their phases.
        /// </summary>
        public FlsCheckCommand(
            InputFileCommand createJsonInputFileCommand,
            CreateInputFileFromInlineTemplateCommand createJnlFileCommand,
            SesamCoreCommand scCommand,
            FlsAnalysisSpecificationProvider flsAnalysisSpecificationProvider,
            ConceptCommandExecutionOptions executionOptions = null)
        {
            // Initialize must run before Build, because it creates flsValidationCommand and
            // dlcJsonInputFileCommand, which the phase lists reference. It also turns null options
            // into defaults.
            executionOptions = Initialize(createJsonInputFileCommand, scCommand, flsAnalysisSpecificationProvider, executionOptions);
            this.createJnlFileCommand = createJnlFileCommand;
            // The per-DLC journal is produced from the file written by createJnlFileCommand.
            // ConfigureJnlTemplateCommand later replaces this template path.
            dlcJnlFromTemplateCommand = new CreateInputFileFromFileTemplateCommand 
            { 
                TemplateInputFile = createJnlFileCommand.InputFileName 
            };

            // Use PhasedCommandBuilder to construct phased execution
            ExecutableCommands = PhasedCommandBuilder.Build(
                preDlcCommands: [createJsonInputFileCommand, createJnlFileCommand],
                dlcPhaseCommands: [dlcJsonInputFileCommand, dlcJnlFromTemplateCommand],
                postProcessingCommands: [flsValidationCommand, scCommand],
                options: executionOptions
            );
        }

        /// <summary>
        /// Variant without a journal file. createJnlFileCommand and dlcJnlFromTemplateCommand stay
        /// null, and the methods below check for that before touching them.
        /// </summary>
        public FlsCheckCommand(
            InputFileCommand createJsonInputFileCommand,
            SesamCoreCommand scCommand,
            FlsAnalysisSpecificationProvider flsAnalysisSpecificationProvider,
            ConceptCommandExecutionOptions executionOptions = null)
        {
            executionOptions = Initialize(createJsonInputFileCommand, scCommand, flsAnalysisSpecificationProvider, executionOptions);

            // Use PhasedCommandBuilder to construct phased execution
            ExecutableCommands = PhasedCommandBuilder.Build(
                    preDlcCommands: [createJsonInputFileCommand],
                    dlcPhaseCommands: [dlcJsonInputFileCommand],
                    postProcessingCommands: [flsValidationCommand, scCommand],
                    options: executionOptions
                );
        }
        /// <summary>
        /// Shared constructor setup that stores the sub-commands and provider and copies the option
        /// flags. The validation command starts in the JSON command's working directory and is
        /// moved to the DLC target folder once parameters are assigned.
        /// </summary>
        private ConceptCommandExecutionOptions Initialize(
            InputFileCommand createJsonInputFileCmd,
            SesamCoreCommand scCmd,
            FlsAnalysisSpecificationProvider flsAnalysisSpecificationProviderParam,
            ConceptCommandExecutionOptions executionOptions)
        {
            executionOptions ??= new ConceptCommandExecutionOptions();
            flsValidationCommand = new FlsValidationCommand(createJsonInputFileCmd.InputFileName, flsAnalysisSpecificationProviderParam.IncludeMorisonLoads)
            {
                WorkingDirectory = createJsonInputFileCmd.WorkingDirectory
            };
            createJsonInputFileCommand = createJsonInputFileCmd;
            scCommand = scCmd;
            flsAnalysisSpecificationProvider = flsAnalysisSpecificationProviderParam;
            // Properties from ConceptCommandExecutionOptions
            GenerateInputFiles = executionOptions.GenerateInputFiles;
            CopyInputFilesToDlcFolders = executionOptions.CopyInputFilesToDlcFolders;
            ExecuteConcept = executionOptions.ExecuteConcept;
            PreserveUserOverrides = executionOptions.PreserveUserOverrides;
            // A separate command object, so later assignments to its Specification and
            // WorkingDirectory leave the pre-DLC JSON command's properties untouched.
            dlcJsonInputFileCommand = CloneInputFileCommand(createJsonInputFileCmd);
            return executionOptions;
        }

        public bool GenerateInputFiles { get; private set; }
        public bool CopyInputFilesToDlcFolders { get; private set; }
        public bool ExecuteConcept { get; private set; }
        public bool PreserveUserOverrides { get; private set; }

        private FlsAnalysisSpecificationProvider flsAnalysisSpecificationProvider {get;set;}

        #region ConceptSpecificVariables

        private FlsValidationCommand flsValidationCommand;

        private string CoupledAnalysisFolder { get; set; }
        private string CoupledAnalysisFileName { get; set; }
        private double StartTime { get; set; }
        private double StopTime { get; set; }

        private double? PermanentLoadFactor { get; set; }
        private double? EnvironmentalLoadFactor { get; set; }
        private double? ProbabilityOccurence { get; set; }

        #endregion

        /// <summary>
        /// Sub-commands keep their constructor values until this runs. Binding must come first
        /// because UpdateSubCommands reads the bound values.
        /// </summary>
        public override void AssignParameterValues(IParameterContext parameterContext)
        {
            ParameterBinder.Bind(parameterContext, parametrizedPropertyNames, this);
            UpdateSubCommands();
        }
        private InputFileCommand createJsonInputFileCommand;
        private readonly CreateInputFileFromInlineTemplateCommand createJnlFileCommand;
        private InputFileCommand dlcJsonInputFileCommand;
        
        private readonly CreateInputFileFromFileTemplateCommand dlcJnlFromTemplateCommand;
        private SesamCoreCommand scCommand;

        /// <summary>
        /// Copies only Specification, WorkingDirectory and InputFileName into a new command.
        /// </summary>
        private static InputFileCommand CloneInputFileCommand(InputFileCommand source) => new()
        {
            Specification = source.Specification,
            WorkingDirectory = source.WorkingDirectory,
            InputFileName = source.InputFileName
        };
        /// <summary>
        /// Derives all folders from the provider. If WorkingDirectory is "run" and the sub-folder
        /// name is "S", the DLC target is "run/S". If WorkingDirectory is null, the SesamCore
        /// options' own working directory is used. The template, the DLC copy and execution are
        /// then configured in that order from one DlcDirectoryContext.
        /// </summary>
        private void UpdateSubCommands()
        {
            var subFolder = flsAnalysisSpecificationProvider.GetConceptSubFolderName();
            var sesamCoreOptions = flsAnalysisSpecificationProvider.GetFlsAnalysisOptions(WorkingDirectory);
            var conceptBaseDir = flsAnalysisSpecificationProvider.GetFlsOutputDirectory(null);
            var targetDirAbsolute = WorkingDirectory != null
                ? System.IO.Path.Combine(WorkingDirectory, subFolder)
                : sesamCoreOptions.WorkingDirectory;
            var dlcContext = new DlcDirectoryContext(
                conceptBaseDirectory: conceptBaseDir,
                dlcTargetDir: targetDirAbsolute,
                dlcJnlFile: flsAnalysisSpecificationProvider.GenerateJnlFilePath(WorkingDirectory, subFolder));

            GenerateTemplateSpecification(conceptBaseDir);
            ApplyDlcParameters(dlcContext);
            ConfigureExecution(dlcContext, sesamCoreOptions);
        }

        private void GenerateTemplateSpecification(string conceptBaseDir)
        {
            // Same GenerateJnlFilePath(..., null) call that ConfigureJnlTemplateCommand uses as
            // the per-DLC journal's template input.
            var jnlFileName = flsAnalysisSpecificationProvider.GenerateJnlFilePath(conceptBaseDir, null);
            // The template specification carries only the coupled-analysis folder and file. Load
            // factors, probability and times are left null and are supplied per DLC.
            var baseSpecification = flsAnalysisSpecificationProvider.GetFatigueAnalysisSpecification(
                new FlsDlcAnalysisParameters(CoupledAnalysisFolder, CoupledAnalysisFileName, null, null, null, null, RunWorkingDirectory: conceptBaseDir));
            createJsonInputFileCommand.Specification =
                TemplateParameterPreserver.CreateTemplateSpecification<FatigueAnalysisSpecification>(
                    baseSpecification, CopyInputFilesToDlcFolders);
            createJsonInputFileCommand.WorkingDirectory = conceptBaseDir;

            // Only the JSON template is configured when there is no journal command.
            if (createJnlFileCommand is null)
                return;

            createJnlFileCommand.InputFileName = jnlFileName;
            // The template journal is written with no substitution parameters. The time values are
            // applied when the DLC copy is made.
            createJnlFileCommand.Parameters = [];
        }

        private void ApplyDlcParameters(DlcDirectoryContext dlcContext)
        {
            // The converter reads the template JSON in the concept base folder and builds per-DLC
            // parameters through BuildFlsDlcParameters. The provider's ApplyDlcParameters merges
            // those parameters, and PreserveUserOverrides decides whether user edits survive.
            var converter = DlcSpecificationBuilder.Build<FatigueAnalysisSpecification, FlsDlcAnalysisParameters>(
                dlcContext.GetTemplateFilePath(createJsonInputFileCommand.InputFileName),
                userEdits => BuildFlsDlcParameters(userEdits, dlcContext),
                flsAnalysisSpecificationProvider.ApplyDlcParameters,
                PreserveUserOverrides);
            dlcJsonInputFileCommand.Specification = converter;
            dlcJsonInputFileCommand.WorkingDirectory = dlcContext.DlcTargetDir;
            ConfigureJnlTemplateCommand(dlcContext);
        }

        private FlsDlcAnalysisParameters BuildFlsDlcParameters(TemplateParameterPreserver userEdits, DlcDirectoryContext dlcContext)
        {
            // Where a preserve flag is set, the matching fields are passed as null: Sima folder
            // and file for the Sima flag, and both load factors for the load-factor flag. The
            // probability of occurrence is always passed. StopTime is passed as Duration.
            var preserve = new PreserveFlags(PreserveUserOverrides, userEdits);
            return new FlsDlcAnalysisParameters(
                SimaFolder: preserve.Sima ? null : CoupledAnalysisFolder,
                SimaBladedFileName: preserve.Sima ? null : CoupledAnalysisFileName,
                FlsWorkingDirectory: dlcContext.DlcTargetDir,
                LoadFactorStatic: preserve.LoadFactors ? null : PermanentLoadFactor,
                LoadFactorDynamic: preserve.LoadFactors ? null : EnvironmentalLoadFactor,
                ProbabilityOccurrence: ProbabilityOccurence,
                RunWorkingDirectory: WorkingDirectory,
                Duration: StopTime,
                StartTime: StartTime);
        }

        private void ConfigureJnlTemplateCommand(DlcDirectoryContext dlcContext)
        {
            // Null when the command was constructed without a journal file.
            if (dlcJnlFromTemplateCommand is null)
                return;

            dlcJnlFromTemplateCommand.TemplateInputFile = flsAnalysisSpecificationProvider.GenerateJnlFilePath(dlcContext.ConceptBaseDir, null);
            dlcJnlFromTemplateCommand.InputFileName = dlcContext.DlcJnlFile;
            dlcJnlFromTemplateCommand.WorkingDirectory = dlcContext.DlcTargetDir;
            // Fills the #FATIGUESTART# and #FATIGUEEND# tokens. For example, StartTime 0 and
            // StopTime 3600 give "0" and "3600".
            dlcJnlFromTemplateCommand.Parameters= FlsJnlFilesProvider.GetParameters(StartTime,StopTime);
        }

        private void ConfigureExecution(
            DlcDirectoryContext dlcContext,
            FatigueExecutionOptions options)
        {
            // Validation and SesamCore both run in the DLC target folder where the per-DLC input
            // files were written.
            flsValidationCommand.WorkingDirectory = dlcContext.DlcTargetDir;
            scCommand.WorkingDirectory = dlcContext.DlcTargetDir;
            scCommand.Options = options.GetFlsOptions();
        }
    }
}
