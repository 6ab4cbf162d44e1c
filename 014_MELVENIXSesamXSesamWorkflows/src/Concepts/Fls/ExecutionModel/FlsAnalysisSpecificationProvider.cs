/*
 * Builds the fatigue (FLS) check setup for a Sesam Core run from model, check and execution
 * configurations. It produces a lazily built FatigueAnalysisSpecification, a command that writes a
 * jnl command file from an inline template or a user file, and a Sesam Core "fatigue" command,
 * then joins them into one sequential command. The screeningJnlFile and hotspotJnlFile fields
 * start as the user's configured paths. OverwriteJnlFilePaths replaces them with the generated
 * file name, and GetJnlFilePath reads them only when the lazy specification is evaluated. Only the
 * configured check type (screening or hotspot) gets a jnl file and model file; the other stays
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.Commons.SesamCommands;
using MELVENIX.Sesam.Commons.SesamCommands.SesamCore;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.SesamX.SesamWorkflows.Commands.InputFile;
using MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;
using MELVENIX.SesamX.SesamWorkflows.Enums;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.ExecutionModel;

public class FlsAnalysisSpecificationProvider
{
	/// <summary>
	/// True when no screening jnl path is configured (null or ""). CreateJnlCreatorCommand then
	/// keeps the built-in template instead of reading a user file.
	/// </summary>
	private readonly bool shouldCreateScreeningJnlFile;

	private readonly bool shouldCreateHotspotJnlFile;

	/// <summary>
	/// The three configuration fields are assigned only in the constructor, and every method reads
	/// its settings from them.
	/// </summary>
	private FlsModelConfiguration flsModelConfig;

	private FlsCheckConfiguration flsCheckConfig;

	private AnalysisExecutionConfiguration flsExecutionConfig;

	/// <summary>
	/// Built from the precompute-related model settings. It is shared by
	/// GetFatigueAnalysisSpecification and ApplyDlcParameters, which both fill specification fields
	/// through it.
	/// </summary>
	private readonly AnalysisProviderHelper analysisHelper;

	/// <summary>
	/// Starts as the user's configured path; after OverwriteJnlFilePaths runs for a screening check
	/// it holds just "SesamCore_screening.jnl".
	/// </summary>
	private string screeningJnlFile;

	private string hotspotJnlFile;

	/// <summary>
	/// These names serve both as the InputFileName of the jnl creator command and as the file name
	/// in GenerateJnlFilePath, so both point at the same file.
	/// </summary>
	private static string DefaultSesamCoreScreeningJnlFileName => "SesamCore_screening.jnl";

	private static string DefaultSesamCoreHotspotJnlFileName => "SesamCore_hotspot.jnl";

	public FlsAnalysisSpecificationProvider(FlsModelConfiguration modelConfig, FlsCheckConfiguration checkConfig, AnalysisExecutionConfiguration executionConfig)
	{
		flsModelConfig = modelConfig;
		flsCheckConfig = checkConfig;
		flsExecutionConfig = executionConfig;
		PrecomputeConfiguration precomputeConfig = new PrecomputeConfiguration(modelConfig.WorkspacePath, modelConfig.SuperElementNumber, modelConfig.PrecomputeOutputPath, modelConfig.PrecomputeOutputType, modelConfig.OutputStruFolder, modelConfig.UseBinFilesForReconstruction);
		analysisHelper = new AnalysisProviderHelper(precomputeConfig);
		screeningJnlFile = checkConfig.ScreeningJnlFile;
		hotspotJnlFile = checkConfig.HotspotJnlFile;
		// Computed once from the configuration, so later changes to screeningJnlFile do not affect
		// whether the user file is read.
		shouldCreateScreeningJnlFile = string.IsNullOrEmpty(checkConfig.ScreeningJnlFile);
		shouldCreateHotspotJnlFile = string.IsNullOrEmpty(checkConfig.HotspotJnlFile);
	}

	/// <summary>
	/// The delegate runs only when Value is first read, so the jnl path fields are read at that
	/// moment and not at this call. Helper calls fill fields in this order: common fields, Morison
	/// loads, Sima parameters, then response reconstruction, with its output directory derived from
	/// RunWorkingDirectory.
	/// </summary>
	public Lazy<FatigueAnalysisSpecification> GetFatigueAnalysisSpecification(FlsDlcAnalysisParameters dlcParameters)
	{
		return new Lazy<FatigueAnalysisSpecification>(delegate
		{
			FatigueAnalysisSpecification fatigueAnalysisSpecification = new FatigueAnalysisSpecification
			{
				ModelFile = flsModelConfig.ModelFile,
				HotSpotCommandFile = GetJnlFilePath(FatigueCheckType.Hotspot),
				HotSpotModelFile = ((flsCheckConfig.CheckType == FatigueCheckType.Hotspot) ? flsCheckConfig.HotspotModelFile : ""),
				ScreeningCommandFile = GetJnlFilePath(FatigueCheckType.Screening),
				ScreeningModelFile = ((flsCheckConfig.CheckType == FatigueCheckType.Screening) ? flsCheckConfig.ScreeningModelFile : ""),
				LoadFile = null,
				ResultsInterfaceFile = "",
				SestraInputFile = null,
				BladedRunPath = null,
				StaticResponsePath = null
			};
			analysisHelper.ApplyCommonFields(fatigueAnalysisSpecification);
			analysisHelper.ApplyMorisonLoad(fatigueAnalysisSpecification, flsModelConfig.IncludeMorisonLoads, new MorisonLoadParameters(dlcParameters.RunWorkingDirectory, dlcParameters.StartTime, flsExecutionConfig.TimeStep, flsExecutionConfig.Steps));
			analysisHelper.ApplySimaParameters(fatigueAnalysisSpecification, new SimaParameters(dlcParameters.SimaFolder, dlcParameters.SimaBladedFileName, flsExecutionConfig.IncludeWaveResponseDriftMotionCorrection));
			string flsOutputDirectory = GetFlsOutputDirectory(dlcParameters.RunWorkingDirectory);
			analysisHelper.ApplyResponseReconstruction(fatigueAnalysisSpecification, new ReconstructionParameters(flsExecutionConfig.ResponseReconstruction, flsExecutionConfig.GenerateResultsInterfaceFile, flsExecutionConfig.IncludeWaveResponseDriftMotionCorrection, dlcParameters.LoadFactorStatic, dlcParameters.LoadFactorDynamic, flsOutputDirectory, dlcParameters.StartTime, dlcParameters.Duration));
			return fatigueAnalysisSpecification;
		});
	}

	public string GetFlsOutputDirectory(string? dlcWorkingDirectory)
	{
		return flsExecutionConfig.GetOutputDirectory(dlcWorkingDirectory);
	}

	/// <summary>
	/// StartTime and Duration must be set, since reading Value on an empty nullable throws
	/// InvalidOperationException. GetFlsAnalysisOptions also throws NotSupportedException when
	/// response reconstruction is off, before any command is built.
	/// </summary>
	public IExecutableCommand CreateFlsCommand(FlsDlcAnalysisParameters dlcParameters, ConceptCommandExecutionOptions? executionOptions = null)
	{
		executionOptions = executionOptions ?? new ConceptCommandExecutionOptions();
		FatigueExecutionOptions flsAnalysisOptions = GetFlsAnalysisOptions(dlcParameters.FlsWorkingDirectory);
		Dictionary<string, string> parameters = FlsJnlFilesProvider.GetParameters(dlcParameters.StartTime.Value, dlcParameters.Duration.Value);
		CreateInputFileFromInlineTemplateCommand jnlCreatorCommand = CreateJnlCreatorCommand(flsAnalysisOptions, parameters);
		// Runs before the specification's Value is read, so the lazy specification sees the
		// generated jnl file name rather than the user's path.
		OverwriteJnlFilePaths(jnlCreatorCommand);
		InputFileCommand inputFileCommand = new InputFileCommand
		{
			WorkingDirectory = flsAnalysisOptions.WorkingDirectory,
			Specification = GetFatigueAnalysisSpecification(dlcParameters with
			{
				Duration = dlcParameters.Duration,
				StartTime = dlcParameters.StartTime
			})
		};
		// Shares the working directory from flsAnalysisOptions with the input file and jnl
		// commands, so all three operate in one output folder.
		SesamCoreCommand sesamCoreCommand = CreateSesamCoreCommand(executionOptions.ExecutionFailedMessage, flsAnalysisOptions);
		FlsCheckCommand flsCheckCommand = CreateCombinedCommand(inputFileCommand, jnlCreatorCommand, sesamCoreCommand, executionOptions);
		// The combined command gets an empty id and RunSequentially set to true, matching the
		// composites built in CreateFlsSetupCommand.
		flsCheckCommand.CommandId = string.Empty;
		flsCheckCommand.RunSequentially = true;
		return flsCheckCommand;
	}

	/// <summary>
	/// Virtual; only response reconstruction is supported. A Hotspot check sets CheckHotSpots, and
	/// any other check type sets Screen, so exactly one of the two flags is set.
	/// </summary>
	public virtual FatigueExecutionOptions GetFlsAnalysisOptions(string? dlcWorkingDirectory)
	{
		FatigueExecutionOptions fatigueExecutionOptions = new FatigueExecutionOptions
		{
			WorkingDirectory = GetFlsOutputDirectory(dlcWorkingDirectory)
		};
		FatigueExecutionOptions result = fatigueExecutionOptions;
		if (flsExecutionConfig.ResponseReconstruction)
		{
			result.Reconstruction = true;
		}
		else
		{
			throw new NotSupportedException("Direct Analysis not supported");
		}
		if (flsCheckConfig.CheckType == FatigueCheckType.Hotspot)
		{
			result.CheckHotSpots = true;
		}
		else
		{
			result.Screen = true;
		}
		result.DegreeOfParallelism = flsExecutionConfig.DegreeOfParallelism;
		result.ProgressReporting = true;
		return result;
	}

	/// <summary>
	/// Returns the last path segment, e.g. "C:\runs\fls" gives "fls"; a path ending in a separator
	/// gives "".
	/// </summary>
	public string GetConceptSubFolderName()
	{
		return Path.GetFileName(flsExecutionConfig.WorkingDirectory);
	}

	/// <summary>
	/// Example: for "out/lc1" with subfolder "fls" and a hotspot check, the config's output
	/// directory for "out/lc1/fls" is combined with "SesamCore_hotspot.jnl". Every non-hotspot type
	/// gets the screening name.
	/// </summary>
	public string GenerateJnlFilePath(string loadCaseOutputDirectory, string? subFolderName = null)
	{
		string flsOutputDirectory = ((subFolderName != null) ? GetFlsOutputDirectory(Path.Combine(loadCaseOutputDirectory, subFolderName)) : GetFlsOutputDirectory(loadCaseOutputDirectory));
		string text = ((flsCheckConfig.CheckType == FatigueCheckType.Hotspot) ? DefaultSesamCoreHotspotJnlFileName : DefaultSesamCoreScreeningJnlFileName);
		return Path.Combine(flsOutputDirectory, text);
	}

	/// <summary>
	/// Unlike the lazy specification, this skips ApplyCommonFields and derives the reconstruction
	/// output directory from FlsWorkingDirectory instead of RunWorkingDirectory.
	/// </summary>
	public virtual void ApplyDlcParameters(FatigueAnalysisSpecification specification, FlsDlcAnalysisParameters dlcParameters)
	{
		analysisHelper.ApplySimaParameters(specification, new SimaParameters(dlcParameters.SimaFolder, dlcParameters.SimaBladedFileName, flsExecutionConfig.IncludeWaveResponseDriftMotionCorrection));
		analysisHelper.ApplyMorisonLoad(specification, flsModelConfig.IncludeMorisonLoads, new MorisonLoadParameters(dlcParameters.RunWorkingDirectory, dlcParameters.StartTime, flsExecutionConfig.TimeStep, flsExecutionConfig.Steps));
		string flsOutputDirectory = GetFlsOutputDirectory(dlcParameters.FlsWorkingDirectory);
		analysisHelper.ApplyResponseReconstruction(specification, new ReconstructionParameters(flsExecutionConfig.ResponseReconstruction, flsExecutionConfig.GenerateResultsInterfaceFile, flsExecutionConfig.IncludeWaveResponseDriftMotionCorrection, dlcParameters.LoadFactorStatic, dlcParameters.LoadFactorDynamic, flsOutputDirectory, dlcParameters.StartTime, dlcParameters.Duration));
	}

	public IExecutableCommand? CreateFlsSetupCommand(string? simaFolder, string? simaBladedFileName)
	{
		// Passing null asks the execution config for its output directory without a DLC working
		// directory; that directory is used for the specification and both commands.
		string result = GetFlsOutputDirectory(null);
		// Only the Sima folder, the Bladed file name and the output directory are supplied; the
		// other DLC values are null.
		Lazy<FatigueAnalysisSpecification> specification = GetFatigueAnalysisSpecification(new FlsDlcAnalysisParameters(simaFolder, simaBladedFileName, null, null, null, null, result, null, null));
		InputFileCommand inputFileCommand = new InputFileCommand
		{
			WorkingDirectory = result,
			Specification = specification
		};
		FatigueExecutionOptions execOptions = new FatigueExecutionOptions
		{
			WorkingDirectory = result
		};
		// An empty parameter dictionary is passed, so no values are provided for the template
		// placeholders.
		CreateInputFileFromInlineTemplateCommand createInputFileFromInlineTemplateCommand = CreateJnlCreatorCommand(execOptions, new Dictionary<string, string>());
		OverwriteJnlFilePaths(createInputFileFromInlineTemplateCommand);
		if (createInputFileFromInlineTemplateCommand == null)
		{
			return new CompositeExecutableCommand(inputFileCommand)
			{
				CommandId = string.Empty,
				RunSequentially = true
			};
		}
		createInputFileFromInlineTemplateCommand.WorkingDirectory = result;
		return new CompositeExecutableCommand(inputFileCommand, createInputFileFromInlineTemplateCommand)
		{
			CommandId = string.Empty,
			RunSequentially = true
		};
	}

	/// <summary>
	/// Picks the built-in template for the check type unless a user jnl path is configured and the
	/// file exists, in which case that file's text is used. The templates contain #FATIGUESTART#
	/// and #FATIGUEEND# placeholders, and the parameters dictionary is passed on with them. For a
	/// check type other than Screening or Hotspot, the template and file name stay null.
	/// </summary>
	public CreateInputFileFromInlineTemplateCommand CreateJnlCreatorCommand(FatigueExecutionOptions options, Dictionary<string, string> parameters)
	{
		string template = null;
		string inputFileName = null;
		switch (flsCheckConfig.CheckType)
		{
		case FatigueCheckType.Screening:
			inputFileName = DefaultSesamCoreScreeningJnlFileName;
			template = "%\r\n% Sesam Core screening check template file\r\n% ========================================\r\n%\r\n% To run the screening check, at least one SN-curve assignment must be added by the user.\r\n% An (commented out) example command is shown in the line below:\r\n% ---------------------------------------------------------------------------------------\r\n%\r\nASSIGN SN-CURVE DEFAULT MELVENIX2010-D-SEAFC\r\n%\r\n%\r\n% Define fatigue check points locations\r\n% -------------------------------------\r\n%\r\nCREATE FATIGUE-CHECK-POINTS ELEMENT-CHECK CENTRE-SURFACE-POINTS BOTH-SIDES\r\n%\r\n%\r\nDEFINE TIME-HISTORY-FATIGUE-TIME UNIT-TIME #FATIGUESTART# #FATIGUEEND# 1\r\n%\r\n%\r\n% Run the fatigue screening check\r\n% -------------------------------\r\n%\r\nRUN FATIGUE-CHECK screeningrun1 'Screening run #1' ELEMENT-SCREENING";
			// The user file is re-read on every call; a configured path that does not exist falls
			// back to the built-in template.
			if (!shouldCreateScreeningJnlFile && File.Exists(flsCheckConfig.ScreeningJnlFile))
			{
				template = File.ReadAllText(flsCheckConfig.ScreeningJnlFile);
			}
			break;
		case FatigueCheckType.Hotspot:
			inputFileName = DefaultSesamCoreHotspotJnlFileName;
			template = "%\r\n% Sesam Core hotspot check template file\r\n% ======================================\r\n%\r\n% Define the time history settings\r\n% --------------------------------\r\n%\r\nDEFINE TIME-HISTORY-FATIGUE-TIME UNIT-TIME #FATIGUESTART# #FATIGUEEND# 1\r\n%\r\n%\r\n% Run the fatigue hotspot check\r\n% Two options to run the fatigue hotspot check are included (commented out) below:\r\n% 1. The first option uses the HOTSPOT-PLATE method (unidirectional method).\r\n% 2. The second option uses the HOTSPOT-PLATE-MULTIDIR method (multidirectional method).\r\n% Uncomment one of the lines to run the corresponding fatigue shotspot check.\r\n% ---------------------------------------------------------------------------------------\r\n%\r\nRUN FATIGUE-CHECK hotspotrun1 'Hotspot run 1' HOTSPOT-PLATE\r\nRUN FATIGUE-CHECK hotspotMultiDirrun1 'Hotspot Multidirectional run 1' HOTSPOT-PLATE-MULTIDIR";
			if (!shouldCreateHotspotJnlFile && File.Exists(flsCheckConfig.HotspotJnlFile))
			{
				template = File.ReadAllText(flsCheckConfig.HotspotJnlFile);
			}
			break;
		}
		CreateInputFileFromInlineTemplateCommand createInputFileFromInlineTemplateCommand = new CreateInputFileFromInlineTemplateCommand
		{
			CommandId = string.Empty,
			WorkingDirectory = options.WorkingDirectory,
			Template = template
		};
		createInputFileFromInlineTemplateCommand.InputFileName = inputFileName;
		createInputFileFromInlineTemplateCommand.Parameters = parameters;
		return createInputFileFromInlineTemplateCommand;
	}

	public bool IncludeMorisonLoads => flsModelConfig.IncludeMorisonLoads;

	/// <summary>
	/// Stores the generated file name, not a full path, as the jnl path for the active check type;
	/// GetJnlFilePath then returns this value, so it resolves against the command's working
	/// directory. Later calls to CreateJnlCreatorCommand still read the user's file from the check
	/// configuration.
	/// </summary>
	private void OverwriteJnlFilePaths(CreateInputFileFromInlineTemplateCommand jnlCreatorCommand)
	{
		switch (flsCheckConfig.CheckType)
		{
		case FatigueCheckType.Screening:
			if (jnlCreatorCommand != null)
			{
				screeningJnlFile = jnlCreatorCommand.InputFileName;
			}
			break;
		case FatigueCheckType.Hotspot:
			if (jnlCreatorCommand != null)
			{
				hotspotJnlFile = jnlCreatorCommand.InputFileName;
			}
			break;
		}
	}

	/// <summary>
	/// Runs the Sesam Core "fatigue" command with options derived from the execution options.
	/// Because the exit code is not ignored, a failing run reports executionFailedMessage.
	/// </summary>
	private static SesamCoreCommand CreateSesamCoreCommand(string? executionFailedMessage, FatigueExecutionOptions options)
	{
		return new SesamCoreCommand
		{
			Command = "fatigue",
			Options = options.GetFlsOptions(),
			WorkingDirectory = options.WorkingDirectory,
			IgnoreApplicationExitCode = false,
			ExecutionFailedMessage = executionFailedMessage
		};
	}

	/// <summary>
	/// Chooses the FlsCheckCommand constructor by whether a jnl creator command exists, leaving it
	/// out of the combined command when it is null.
	/// </summary>
	private FlsCheckCommand CreateCombinedCommand(InputFileCommand inputFileCommand, CreateInputFileFromInlineTemplateCommand jnlCreatorCommand, SesamCoreCommand scCommand, ConceptCommandExecutionOptions executionOptions)
	{
		return ((jnlCreatorCommand == null) ? new FlsCheckCommand(inputFileCommand, scCommand, this, executionOptions) : new FlsCheckCommand(inputFileCommand, jnlCreatorCommand, scCommand, this, executionOptions));
	}

	/// <summary>
	/// Example: with a hotspot check, GetJnlFilePath(Screening) returns "" and
	/// GetJnlFilePath(Hotspot) returns hotspotJnlFile, which holds the generated name once
	/// OverwriteJnlFilePaths has run.
	/// </summary>
	private string GetJnlFilePath(FatigueCheckType target)
	{
		if (target != flsCheckConfig.CheckType)
		{
			return "";
		}
		string result = target switch
		{
			FatigueCheckType.Screening => screeningJnlFile, 
			FatigueCheckType.Hotspot => hotspotJnlFile, 
			_ => "", 
		};
		return result;
	}
}
