using MELVENIX.One.Workflow.CommandModel.ExecutableCommands; // for CompositeExecutableCommand
using MELVENIX.SesamX.SesamWorkflows.Commands.InputFile; // for InputFileCommand
using MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;
using MELVENIX.Sesam.Commons.SesamCommands.SesamCore; //for SesamCoreCommand
using MELVENIX.Sesam.Core.Messages; // for UlsAnalysisOptions, UlsAnalysisSpecification

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.ExecutionModel;

/// <summary>
/// Executable that:
/// 1) Creates a new input file by running an InputFileCommand.
/// 2) Optionally creates another input file from an existing inline template.
/// 3) Uses a provider to configure subcommands and working directories.
/// </summary>
public class UlsCheckCommand : CompositeExecutableCommand
{

    public UlsCheckCommand(
        InputFileCommand inputFileCommand,
        CreateInputFileFromInlineTemplateCommand createInputFileFromInlineTemplateCommand,
        SesamCoreCommand sesamCoreCommand,
        UlsAnalysisSpecificationProvider ulsAnalysisSpecificationProvider,
        ConceptCommandExecutionOptions executionOptions = null
    )
    {
        // This must run before Build, because it assigns ulsValidationCommand and
        // dlcInputFileCommand. Otherwise those slots in the phase arrays would be null.
        executionOptions = Initialize(inputFileCommand, sesamCoreCommand, ulsAnalysisSpecificationProvider, executionOptions);
        this.createInputFileFromInlineTemplateCommand = createInputFileFromInlineTemplateCommand;
        dlcJnlFromTemplateCommand = new CreateInputFileFromFileTemplateCommand()
        {
            TemplateInputFile = createInputFileFromInlineTemplateCommand.InputFileName
        };
        // The three phases run in this order. The DLC JNL template command reads the file produced
        // by the inline template command in phase one, and validation and the engine run only
        // after the per-DLC files exist.
        ExecutableCommands = PhasedCommandBuilder.Build(
            new IExecutableCommand[] { inputFileCommand, createInputFileFromInlineTemplateCommand },
            new IExecutableCommand[] { dlcInputFileCommand, dlcJnlFromTemplateCommand },
            new IExecutableCommand[] { ulsValidationCommand, sesamCoreCommand },
            executionOptions
        );
    }

    /// <summary>
    /// In the DLC environments, there is no use of templates where parameters will be given a values during Dispatch-phase.
    /// </summary>
    /// <param name="inputFileCommand"></param>
    /// <param name="inputFilePlaceholderSubstitutorCommand"></param>
    /// <param name="sesamCoreCommand"></param>
    /// <param name="ulsAnalysisSpecificationProvider"></param>
    public UlsCheckCommand(
        InputFileCommand inputFileCommand,
        InputFilePlaceholderSubstitutorCommand inputFilePlaceholderSubstitutorCommand,
        SesamCoreCommand sesamCoreCommand,
        UlsAnalysisSpecificationProvider ulsAnalysisSpecificationProvider,
        ConceptCommandExecutionOptions executionOptions = null
    )
    {
        // This constructor leaves createInputFileFromInlineTemplateCommand and
        // dlcJnlFromTemplateCommand unset, so the later configuration steps check them for null.
        executionOptions = Initialize(inputFileCommand, sesamCoreCommand, ulsAnalysisSpecificationProvider, executionOptions);
        this.inputFilePlaceholderSubstitutorCommand = inputFilePlaceholderSubstitutorCommand;
        // This depends on Initialize having set CopyInputFilesToDlcFolders and on the substitutor
        // field being assigned above, since both helpers read them.
        ExecutableCommands = PhasedCommandBuilder.Build(
            GetGenerateCommands(inputFileCommand),
            GetCopyToDlcCommands(),
            new IExecutableCommand[] { ulsValidationCommand, sesamCoreCommand },
            executionOptions
        );
    }

    /// <summary>
    /// Determines the set of commands to execute during the "Generate" phase.
    /// When <see cref="CopyInputFilesToDlcFolders"/> is true, only generates the template-based input file;
    /// otherwise, generates both the primary input file and the placeholder-substituted output.
    /// </summary>
    /// <param name="inputFileCmd">Command that creates the primary Sesam input file.</param>
    private IExecutableCommand[] GetGenerateCommands(InputFileCommand inputFileCmd)
    {
        // Whichever flag value is set, the substitutor appears in exactly one phase: here when
        // files are not copied, and in the DLC phase when they are.
        return CopyInputFilesToDlcFolders
            ? [inputFileCmd]
            : [inputFileCmd, inputFilePlaceholderSubstitutorCommand];
    }

    /// <summary>
    /// Determines the DLC-specific commands to copy input files into per-DLC folders.
    /// When <see cref="CopyInputFilesToDlcFolders"/> is true, copies the raw input file and substitutes placeholders;
    /// otherwise, only copies the raw input file.
    /// </summary>
    /// <returns>Array of commands that copy inputs into the DLC directory.</returns>
    private IExecutableCommand[] GetCopyToDlcCommands()
    {
        // This mirrors GetGenerateCommands, so the substitutor is never scheduled twice.
        return CopyInputFilesToDlcFolders
            ? [dlcInputFileCommand, inputFilePlaceholderSubstitutorCommand]
            : [dlcInputFileCommand];
    }

    /// <summary>
    /// Applies configuration based on a given (optional) overridden options.
    /// If none passes (null), defaults will be applied.
    /// </summary>
    /// <param name="executionOptions">Optional domain options which will be mapped to ULS specific options.</param>
    /// <returns>Options with default settings for missing parameters</returns>
    private ConceptCommandExecutionOptions Initialize(
        InputFileCommand inputFileCmd,
        SesamCoreCommand sesamCoreCmd,
        UlsAnalysisSpecificationProvider ulsAnalysisSpecificationProviderParam,
        ConceptCommandExecutionOptions executionOptions
    )
    {
        // A null argument means every flag takes the defaults of ConceptCommandExecutionOptions.
        executionOptions ??= new ConceptCommandExecutionOptions();

        ulsValidationCommand = new UlsValidationCommand(
            inputFileCmd.InputFileName,
            ulsAnalysisSpecificationProviderParam.IncludeMorisonLoads
        )
        {
            WorkingDirectory = inputFileCmd.WorkingDirectory
        };

        inputFileCommand = inputFileCmd;
        sesamCoreCommand = sesamCoreCmd;
        ulsAnalysisSpecificationProvider = ulsAnalysisSpecificationProviderParam;
        // Assign execution options (decides how to execute)
        GenerateInputFiles = executionOptions.GenerateInputFiles;
        CopyInputFilesToDlcFolders = executionOptions.CopyInputFilesToDlcFolders;
        ExecuteConcept = executionOptions.ExecuteConcept;
        PreserveUserOverrides = executionOptions.PreserveUserOverrides;

        // The DLC command gets its own instance, so assigning its Specification and
        // WorkingDirectory for the DLC folder leaves the primary command's values untouched.
        dlcInputFileCommand = CloneInputFileCommand(inputFileCmd);

        return executionOptions;
    }


    private InputFileCommand inputFileCommand;
    // we need an additional files in JNL-format we can reference from the "main" JNL-file
    private readonly CreateInputFileFromInlineTemplateCommand createInputFileFromInlineTemplateCommand;
    private readonly InputFilePlaceholderSubstitutorCommand inputFilePlaceholderSubstitutorCommand;
    private InputFileCommand dlcInputFileCommand;
    private readonly CreateInputFileFromFileTemplateCommand dlcJnlFromTemplateCommand;
    private SesamCoreCommand sesamCoreCommand;
    private UlsAnalysisSpecificationProvider ulsAnalysisSpecificationProvider;
    private UlsValidationCommand ulsValidationCommand;

    /// <summary>
    /// Whether or not to generate input files in this run.
    /// </summary>
    public bool GenerateInputFiles { get; private set; }
    /// <summary>
    /// Whether or not to copy generated input files into the DLC target directories.
    /// </summary>
    public bool CopyInputFilesToDlcFolders { get; private set; }
    /// <summary>
    /// Whether or not to execute the underlying model-generation command.
    /// </summary>
    public bool ExecuteConcept { get; private set; }
    /// <summary>
    /// When true, manual edits in the workspace are preserved;
    /// when false, only parameterized properties are re-applied from the templates.
    /// </summary>
    public bool PreserveUserOverrides { get; private set; }

    /// <summary>
    /// These strings must match property names on this class for ParameterBinder to assign them.
    /// WorkingDirectory is included so each DLC gets its own folder.
    /// </summary>
    readonly string[] parametrizedPropertyNames = new[] { "CoupledAnalysisFolder", "CoupledAnalysisFileName", "StartTime", "StopTime", "PermanentLoadFactor", "EnvironmentalLoadFactor", "WorkingDirectory" };

    /// <summary>
    /// Optional parameters
    /// </summary>
    private string? CoupledAnalysisFileName { get; set; }
    private string? CoupledAnalysisFolder { get; set; }
    private double StartTime { get; set; }
    private double StopTime { get; set; }
    private double? PermanentLoadFactor { get; set; }
    private double? EnvironmentalLoadFactor { get; set; }

    /// <summary>
    /// Upon receiving parameter assignments from the parsing context, 
    /// "hands down" the working directory to the subcommands and 
    /// sub-commands to configure using the provider.
    /// </summary>
    /// <param name="parameterContext">Parameter context with parameters from templates.</param>
    public override void AssignParameterValues(MELVENIX.One.Workflow.CommandModel.ParameterModel.IParameterContext parameterContext)
    {
        // Binding must finish before UpdateSubCommands, which reads the bound folder, file, times
        // and load factors.
        ParameterBinder.Bind(parameterContext, parametrizedPropertyNames, this);
        UpdateSubCommands();

    }

    /// <summary>
    /// Creates a deep copy of the given <see cref="InputFileCommand"/>,
    /// so changes to one instance won’t affect the other.
    /// </summary>
    private static InputFileCommand CloneInputFileCommand(InputFileCommand source)
    {
        return new InputFileCommand
        {
            Specification = source.Specification,
            WorkingDirectory = source.WorkingDirectory,
            InputFileName = source.InputFileName
        };
    }

    private void UpdateSubCommands()
    {
        // Obtain configuration from provider
        string? conceptSubFolderName = ulsAnalysisSpecificationProvider.GetConceptSubFolderName();
        // The options are built from the bound WorkingDirectory, so they are recomputed on every
        // parameter assignment.
        var ulsOptions = ulsAnalysisSpecificationProvider.GetUlsAnalysisOptions(WorkingDirectory);
        string ulsOutputDir = ulsAnalysisSpecificationProvider.GetUlsOutputDirectory();
        // When no working directory was bound, the DLC target falls back to the directory chosen
        // by the options.
        string dlcTargetDir = WorkingDirectory is not null
            ? Path.Combine(WorkingDirectory, conceptSubFolderName)
            : ulsOptions.WorkingDirectory;

        string dlcJnlFile = ulsAnalysisSpecificationProvider.GenerateJnlFilePath(WorkingDirectory, conceptSubFolderName);
        var dlcContext = new DlcDirectoryContext(ulsOutputDir, dlcTargetDir, dlcJnlFile);

        // The shared template spec is set up first, because ApplyDlcParameters builds the DLC file
        // from the template named by inputFileCommand.InputFileName.
        GenerateTemplateSpecification(ulsOutputDir);
        ApplyDlcParameters(dlcContext);
        // Execution is configured last, so validation and the engine both point at the DLC folder
        // resolved above.
        ConfigureExecution(dlcContext, ulsOptions);
    }

    /// <summary>
    /// Generates the template‐based JNL input specification in the ULS output directory.
    /// </summary>
    private void GenerateTemplateSpecification(string conceptBaseDir)
    {

        // JNL content generation
        string jnlFile = ulsAnalysisSpecificationProvider.GenerateJnlFilePath(conceptBaseDir);

        // Both load factors are left null, so the shared template carries no load-factor
        // placeholders and each DLC supplies its own values.
        var jnlSpecFactory = ulsAnalysisSpecificationProvider.GetUlsAnalysisSpecification(new UlsDlcAnalysisParameters(
                SimaFolder: CoupledAnalysisFolder,
                SimaBladedFileName: CoupledAnalysisFileName,
                UlsWorkingDirectory: conceptBaseDir,
                UlsCommandFile: jnlFile,
                LoadFactorStatic: null,
                LoadFactorDynamic: null,
                RunWorkingDirectory: conceptBaseDir
            // unset parameters do *not* get placeholders, as they're not needed (if not provided, they will use default values)
            )
        );
        // CopyInputFilesToDlcFolders decides how the template specification is created, matching
        // whether substitution happens per DLC.
        inputFileCommand.Specification = TemplateParameterPreserver.CreateTemplateSpecification(jnlSpecFactory, CopyInputFilesToDlcFolders);
        inputFileCommand.WorkingDirectory = conceptBaseDir;

        // The inline template command is only present when the first constructor was used.
        if (createInputFileFromInlineTemplateCommand is not null)
        {
            createInputFileFromInlineTemplateCommand.InputFileName = jnlFile;
            // An empty parameter set means the inline template is written without any
            // substitutions.
            createInputFileFromInlineTemplateCommand.Parameters = new Dictionary<string, string>();
        }
    }


    /// <summary>
    /// Applies DLC-specific overrides to the command.
    /// With given parameters, we set this to it:
    /// Objective: Rebuild the DLC-jnl file with specific parameters templated
    /// 1. Rebuild DLC JNL with template parameters for durations and static/dynamic load factors
    /// 2. Rebuild DLC JNL to include correct absolute paths for SIMA and ULS concept folders
    /// The end result should be:
    /// * Execute files available in each DLC subfolder that points inside itself
    /// * Each input file has dynamic template parameters, so sharing input-files is no longer an option.
    /// * Also, we assign LOTS of parameters, because we do not want the default values, either.
    /// </summary>
    /// <param name="dlcContext">Domain-parameters specific for producing a DLC</param>
    private void ApplyDlcParameters(DlcDirectoryContext dlcContext)
    {
        // User edits found in the template are passed to BuildUlsDlcParameters, so values the user
        // changed can be left out of what gets re-applied.
        var dlcSpecFactory = DlcSpecificationBuilder.Build<UlsAnalysisSpecification, UlsDlcAnalysisParameters>(
            template: dlcContext.GetTemplateFilePath(inputFileCommand.InputFileName),
            factoryOptionsFromPreserved: userEdits => BuildUlsDlcParameters(userEdits, dlcContext),
            applyParameters: ulsAnalysisSpecificationProvider.ApplyDlcParameters,
            preserveUserOverrides: PreserveUserOverrides // context-owned flag
        );
        dlcInputFileCommand.Specification = dlcSpecFactory;
        // Each DLC command writes into its own folder, so the generated files there reference
        // paths inside that folder.
        dlcInputFileCommand.WorkingDirectory = dlcContext.DlcTargetDir;

        ConfigureJnlTemplateCommand(dlcContext);
        ConfigurePlaceholderSubstitutorCommand(dlcContext.DlcJnlFile);
    }

    /// <summary>
    /// Constructs ULS parameters, honoring PreserveFlags to avoid re-applying preserved items.
    /// </summary>
    private UlsDlcAnalysisParameters BuildUlsDlcParameters(
        TemplateParameterPreserver userEdits,
        DlcDirectoryContext dlcContext)
    {
        // When overrides are preserved and the user edited a group, that group is passed as null
        // so the user's values are not overwritten.
        var preserve = new PreserveFlags(PreserveUserOverrides, userEdits);

        // Compute per-flag values
        string? folder = preserve.Sima ? null : CoupledAnalysisFolder;
        string? file = preserve.Sima ? null : CoupledAnalysisFileName;
        // The target directory and JNL path are always taken from the context and are never
        // preserved, because they must point inside this DLC folder.
        string dlcTarget = dlcContext.DlcTargetDir;
        string dlcJnl = dlcContext.DlcJnlFile;
        double? loadStatic = preserve.LoadFactors ? null : PermanentLoadFactor;
        double? loadDynamic = preserve.LoadFactors ? null : EnvironmentalLoadFactor;


        // Arguments are positional, so their order must follow the declaration order of
        // UlsDlcAnalysisParameters.
        return new UlsDlcAnalysisParameters(
            folder,
            file,
            dlcTarget,
            dlcJnl,
            loadStatic,
            loadDynamic,
            WorkingDirectory,
            StopTime,
            StartTime
        );
    }

    /// <summary>
    /// Configures the secondary JNL-template command for this DLC.
    /// </summary>
    private void ConfigureJnlTemplateCommand(DlcDirectoryContext dlcContext)
    {
        // This is null when the substitutor constructor was used, and no JNL template step exists
        // then.
        if (dlcJnlFromTemplateCommand is null)
            return;

        // The source is the JNL generated in the concept base directory during the Generate phase.
        dlcJnlFromTemplateCommand.TemplateInputFile =
            ulsAnalysisSpecificationProvider.GenerateJnlFilePath(dlcContext.ConceptBaseDir);
        // Where is should be exported relative to:
        dlcJnlFromTemplateCommand.InputFileName = dlcContext.DlcJnlFile;
        // From where is should execute
        dlcJnlFromTemplateCommand.WorkingDirectory = dlcContext.DlcTargetDir;
        // The start and stop times become template parameters, so each DLC's JNL gets its own time
        // window.
        dlcJnlFromTemplateCommand.Parameters = UlsAnalysisSpecificationProviderExtensions.GetBuckling(StartTime, StopTime);
    }

    /// <summary>
    /// Configures the placeholder substitutor for DLC runs.
    /// </summary>
    private void ConfigurePlaceholderSubstitutorCommand(string dlcJnlFile)
    {
        // This is null when the inline-template constructor was used.
        if (inputFilePlaceholderSubstitutorCommand is null)
            return;

        // The substitutor writes the DLC JNL directly, with this DLC's time window filled in.
        inputFilePlaceholderSubstitutorCommand.OutputFile = dlcJnlFile;
        inputFilePlaceholderSubstitutorCommand.StartTime = StartTime;
        inputFilePlaceholderSubstitutorCommand.EndTime = StopTime;
    }

    /// <summary>
    /// Configures execution commands (validation, model-run) for this DLC.
    /// </summary>
    private void ConfigureExecution(
        DlcDirectoryContext dlcContext,
        UlsAnalysisOptions options)
    {
        // Validation must run in the DLC folder, where the generated input file lives.
        ulsValidationCommand.WorkingDirectory = dlcContext.DlcTargetDir;
        // force its working directory to be the same as DLC
        sesamCoreCommand.WorkingDirectory = dlcContext.DlcTargetDir;
        // The engine options come from the options resolved for the bound working directory.
        sesamCoreCommand.Options = options.GetUlsOptions();
    }
}
