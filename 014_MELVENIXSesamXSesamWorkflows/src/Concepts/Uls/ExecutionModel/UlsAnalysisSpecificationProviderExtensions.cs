/*
 * Turns a UlsAnalysisSpecificationProvider into executable commands for a Uls check.
 * CreateUlsCommand points the DLC's command file at the generated jnl path, fetches the
 * specification and options from the provider, and combines an input-file command, a jnl-producing
 * command and a SesamCore "uls" run into one UlsCheckCommand. When no jnl file path is given, the
 * jnl comes from the inline default template filled by GetBuckling; otherwise it comes from
 * substituting times into the given file. CreateUlsSetupCommand writes the input and, without a
 * given path, the default template.
 */
using System.Globalization;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.Commons.SesamCommands.SesamCore;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.SesamX.SesamWorkflows.Commands.InputFile;
using MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.ExecutionModel;

public static class UlsAnalysisSpecificationProviderExtensions
{
    /// <summary>
    /// Lines are joined with CRLF; the #BUCKLINGSTART# and #BUCKLINGEND# placeholders match the
    /// keys produced by GetBuckling.
    /// </summary>
    private const string DefaultJnlTemplateContent = "%\r\n%ASSIGN MATERIAL-FACTOR 1.15\r\n%DEFINE BUCKLING-SUPPORT-TYPE SNIPED\r\n%DEFINE BUCKLING-SUPPORT-TYPE CONTINUOUS\r\n%\r\nDEFINE TIME-HISTORY-BUCKLING-TIME UNIT-TIME #BUCKLINGSTART# #BUCKLINGEND# 1\r\nRUN BUCKLING-CHECK runname1 description1 REGULAR COLUMN";

    public static IExecutableCommand CreateUlsCommand(
        this UlsAnalysisSpecificationProvider ulsAnalysisSpecificationProvider,
        string jnlFilePath,
        UlsDlcAnalysisParameters dlcParameters,
        ConceptCommandExecutionOptions? executionOptions = null)
    {
        executionOptions ??= new ConceptCommandExecutionOptions();
        var ulsCommandFile = ulsAnalysisSpecificationProvider.GenerateJnlFilePath(dlcParameters.UlsWorkingDirectory);

        // The record copy carries the generated jnl path as UlsCommandFile, so the specification
        // refers to the file the jnl command writes; the caller's parameters are unchanged.
        var updatedDlcParameters = dlcParameters with { UlsCommandFile = ulsCommandFile };

        var specificationFactory = ulsAnalysisSpecificationProvider.GetUlsAnalysisSpecification(updatedDlcParameters);
        // Throws NotSupportedException when reconstruction is off, before any command is built.
        var analysisOptions = ulsAnalysisSpecificationProvider.GetUlsAnalysisOptions(dlcParameters.UlsWorkingDirectory);

        var createUlsInputCommand = new InputFileCommand
        {
            WorkingDirectory = analysisOptions.WorkingDirectory,
            Specification = specificationFactory
        };
        var sesamCoreCommand = CreateSesamCoreCommand(executionOptions.ExecutionFailedMessage, analysisOptions);

        var createJnlCommand = CreateJnlCommand(jnlFilePath, ulsCommandFile, analysisOptions, dlcParameters);
        // An empty jnlFilePath yields the inline-template command; otherwise CreateJnlCommand
        // returns null and the placeholder substitutor reads jnlFilePath and writes
        // ulsCommandFile.
        var createUlsCommand = createJnlCommand is not null
            ? new UlsCheckCommand(createUlsInputCommand, createJnlCommand, sesamCoreCommand, ulsAnalysisSpecificationProvider, executionOptions)
            : new UlsCheckCommand(createUlsInputCommand, CreatePlaceholderSubstitutorCommand(jnlFilePath, ulsCommandFile, dlcParameters), sesamCoreCommand, ulsAnalysisSpecificationProvider, executionOptions);

        createUlsCommand.CommandId = string.Empty;
        // Asks for the input, jnl and SesamCore steps to run one after another.
        createUlsCommand.RunSequentially = true;

        return createUlsCommand;
    }

    private static CreateInputFileFromInlineTemplateCommand? CreateJnlCommand(
        string jnlFilePath,
        string ulsCommandFile,
        UlsAnalysisOptions options,
        UlsDlcAnalysisParameters dlcParameters)
    {
        // A non-empty path returns null, which CreateUlsCommand uses to switch to the placeholder
        // substitutor.
        if (!string.IsNullOrEmpty(jnlFilePath))
        {
            return null;
        }

        // Missing start time or duration become 0 in the template parameters.
        return new CreateInputFileFromInlineTemplateCommand
        {
            CommandId = string.Empty,
            WorkingDirectory = options.WorkingDirectory,
            Template = DefaultJnlTemplateContent,
            InputFileName = ulsCommandFile,
            Parameters = GetBuckling(dlcParameters.StartTime ?? 0, dlcParameters.Duration ?? 0)
        };
    }

    private static InputFilePlaceholderSubstitutorCommand CreatePlaceholderSubstitutorCommand(
        string jnlFilePath,
        string ulsCommandFile,
        UlsDlcAnalysisParameters dlcParameters)
    {
        // Null times become 0, and EndTime receives the duration value as given.
        return new InputFilePlaceholderSubstitutorCommand
        {
            InputFile = jnlFilePath,
            StartTime = dlcParameters.StartTime ?? 0,
            OutputFile = ulsCommandFile,
            EndTime = dlcParameters.Duration ?? 0
        };
    }

    /// <summary>
    /// With IgnoreApplicationExitCode false, the SesamCore exit code is not ignored, and the
    /// supplied failure message is attached.
    /// </summary>
    private static SesamCoreCommand CreateSesamCoreCommand(string executionFailedMessage, UlsAnalysisOptions options)
        => new()
        {
            Command = "uls",
            Options = options.GetUlsOptions(),
            WorkingDirectory = options.WorkingDirectory,
            IgnoreApplicationExitCode = false,
            ExecutionFailedMessage = executionFailedMessage
        };

    public static IExecutableCommand CreateUlsSetupCommand(
        this UlsAnalysisSpecificationProvider ulsAnalysisSpecificationProvider,
        string jnlFilePath,
        string simaFolder,
        string simaBladedFileName)
    {
        // Passing null lets the execution configuration choose the directory; GenerateJnlFilePath
        // then resolves that directory through GetUlsOutputDirectory again.
        var ulsOutputDirectory = ulsAnalysisSpecificationProvider.GetUlsOutputDirectory(null);
        var ulsCommandFile = ulsAnalysisSpecificationProvider.GenerateJnlFilePath(ulsOutputDirectory);

        var dlcParameters = new UlsDlcAnalysisParameters(
            SimaFolder: simaFolder,
            SimaBladedFileName: simaBladedFileName,
            RunWorkingDirectory: ulsOutputDirectory,
            UlsCommandFile: ulsCommandFile,
            StartTime: null,
            Duration: null,
            UlsWorkingDirectory: ulsOutputDirectory,
            LoadFactorStatic: null,
            LoadFactorDynamic: null);

        var specification = ulsAnalysisSpecificationProvider.GetUlsAnalysisSpecification(dlcParameters);

        var createUlsInputCommand = new InputFileCommand
        {
            WorkingDirectory = ulsOutputDirectory,
            Specification = specification
        };

        // With a jnl path given, only the input file is written.
        if (!string.IsNullOrEmpty(jnlFilePath))
        {
            return new CompositeExecutableCommand(createUlsInputCommand)
            {
                CommandId = string.Empty,
                RunSequentially = true,
            };
        }

        // Unlike CreateJnlCommand, no Parameters dictionary is set on this template command.
        var createJnlCommand = new CreateInputFileFromInlineTemplateCommand
        {
            CommandId = string.Empty,
            WorkingDirectory = ulsOutputDirectory,
            Template = DefaultJnlTemplateContent,
            InputFileName = ulsCommandFile,
        };

        return new CompositeExecutableCommand(createUlsInputCommand, createJnlCommand)
        {
            CommandId = string.Empty,
            RunSequentially = true,
        };
    }

    /// <summary>
    /// Invariant culture keeps the decimal point fixed, so 12.5 becomes "12.5" on any machine
    /// locale rather than "12,5".
    /// </summary>
    public static Dictionary<string, string> GetBuckling(double startTime, double stopTime) =>
    new()
    {
        { "BUCKLINGSTART", startTime.ToString(CultureInfo.InvariantCulture) },
        { "BUCKLINGEND", stopTime.ToString(CultureInfo.InvariantCulture) }
    };
}
