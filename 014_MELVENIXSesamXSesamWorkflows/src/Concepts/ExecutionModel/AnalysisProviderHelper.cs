/*
 * Fills an AnalysisSpecification with input file paths and reconstruction settings, using a
 * PrecomputeConfiguration held for the helper's lifetime. ApplyCommonFields points the
 * unit-response fields at precomputed files named from the superelement number.
 * ApplySimaParameters either marks a folder as a Bladed run or points at specific SIMA data files.
 * ApplyMorisonLoad finds a structural load file and its time schedule, and
 * ApplyResponseReconstruction builds the RecToolInput. ShouldUseWaveElevationForDiffraction reads
 * the Bladed and SIMA wave fields, so ApplyResponseReconstruction's diffraction choice depends on
 * whether ApplySimaParameters ran before it.
 */
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.RecTool.RecTool1;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using System.Text.RegularExpressions;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

public partial class AnalysisProviderHelper
{
    /// <summary>
    /// Supplies the workspace path, superelement number, precompute output location, structural
    /// output folder and file-extension choice that every path built here depends on.
    /// </summary>
    private readonly PrecomputeConfiguration _config;

    public AnalysisProviderHelper(PrecomputeConfiguration config)
    {
        _config = config;
    }

    public void ApplyCommonFields(AnalysisSpecification specification)
    {
        // With superelement 1, PrecomputeOutputType Sif and no bin flag, this becomes
        // "<PrecomputeOutputPath>/DiR1.sif".
        specification.DiffractionUnitResponsesPath = GetPrecomputedFilePath(DiffractionFile());
        specification.NodalUnitResponsesPath = GetPrecomputedFilePath(UnitNodalFile());
        // The enum name goes into the file name, so Tx with superelement 1 gives "RaTxR1" plus the
        // chosen extension.
        specification.RadiationTxUnitResponsesPath = GetPrecomputedFilePath(RadiationFile(RadiationComponent.Tx));
        specification.RadiationTyUnitResponsesPath = GetPrecomputedFilePath(RadiationFile(RadiationComponent.Ty));
        specification.RadiationTzUnitResponsesPath = GetPrecomputedFilePath(RadiationFile(RadiationComponent.Tz));
        specification.RadiationRxUnitResponsesPath = GetPrecomputedFilePath(RadiationFile(RadiationComponent.Rx));
        specification.RadiationRyUnitResponsesPath = GetPrecomputedFilePath(RadiationFile(RadiationComponent.Ry));
        specification.RadiationRzUnitResponsesPath = GetPrecomputedFilePath(RadiationFile(RadiationComponent.Rz));
    }

    public void ApplySimaParameters(AnalysisSpecification specification, SimaParameters parameters)
    {
        // A null folder or a path that does not exist leaves the specification unchanged.
        var folder = ResolveSimaFolder(parameters.SimaFolder);
        if (folder == null)
        {
            return;
        }

        // A folder with no .force, .motion or .wave file is handed over whole as a Bladed run
        // directory, and no individual SIMA paths are set.
        var hasDataFiles = HasSimaDataFiles(folder);
        if (!hasDataFiles)
        {
            specification.BladedRunPath = folder;
            return;
        }

        // Clearing BladedRunPath matters because ShouldUseWaveElevationForDiffraction returns
        // false whenever it is non-blank.
        specification.BladedRunPath = null;
        ApplySimaFilePaths(specification, folder, parameters.SimaBladedFileName, parameters.IncludeWaveResponseDriftMotionCorrection);
    }

    private string? ResolveSimaFolder(string? simaFolder)
    {
        if (simaFolder == null)
        {
            return null;
        }

        // On Windows a leading backslash makes a path rooted, so stripping it makes "\runs\a"
        // resolve under the workspace instead of the drive root.
        simaFolder = simaFolder.TrimStart('\\');

        if (!Path.IsPathRooted(simaFolder))
        {
            simaFolder = Path.Combine(_config.WorkspacePath, simaFolder);
        }

        // Path.Exists accepts a file as well as a directory, so an existing file path also passes
        // this check.
        return Path.Exists(simaFolder) ? simaFolder : null;
    }

    private static bool HasSimaDataFiles(string folder)
    {
        // One file of any of the three extensions is enough, and Any stops at the first match.
        return Directory.EnumerateFiles(folder, "*.force").Any()
            || Directory.EnumerateFiles(folder, "*.motion").Any()
            || Directory.EnumerateFiles(folder, "*.wave").Any();
    }

    private static void ApplySimaFilePaths(AnalysisSpecification specification, string simaFolder, string? simaBladedFileName, bool? includeWaveResponseDriftMotionCorrection)
    {
        // A blank or missing base name falls back to "sima", giving names such as sima.force and
        // sima.motion.
        var bladedFileName = string.IsNullOrWhiteSpace(simaBladedFileName)
                                 ? "sima"
                                 : simaBladedFileName;

        var waveComponentsFile = Path.Combine(simaFolder, bladedFileName + ".wavecomponents");
        // A .wavecomponents file takes priority over a .wave time series. If neither exists, both
        // wave fields keep their earlier values.
        if (File.Exists(waveComponentsFile))
        {
            specification.SimaWavePath = null;
            specification.SimaWaveComponentsPath = waveComponentsFile;
        }
        else
        {
            var waveTimeSeriesFile = Path.Combine(simaFolder, bladedFileName + ".wave");
            if (File.Exists(waveTimeSeriesFile))
            {
                specification.SimaWavePath = waveTimeSeriesFile;
                specification.SimaWaveComponentsPath = null;
            }
        }

        // Force and motion paths are set without checking that the files exist.
        specification.SimaForcePath = Path.Combine(simaFolder, bladedFileName + ".force");
        specification.SimaMotionsPath = Path.Combine(simaFolder, bladedFileName + ".motion");

        // Only an explicit true sets the drift-motion path. Null or false leaves any earlier value
        // in place.
        if (includeWaveResponseDriftMotionCorrection == true)
        {
            specification.SimaDriftMotionsPath = Path.Combine(simaFolder, bladedFileName + ".driftmotion");
        }
    }

    public void ApplyMorisonLoad(AnalysisSpecification specification, bool includeMorisonLoads, MorisonLoadParameters? parameters = null)
    {
        // Prepopoluate with neutral values.
        specification.MorisonLoadNumberOfSteps = 0;
        // These resets mean a call that returns early still leaves no stale Morison settings from
        // a previous call.
        specification.MorisonLoadPath = null;
        specification.MorisonLoadTimeDelta = 0;
        specification.MorisonLoadTimeInitial = 0;

        if (!includeMorisonLoads)
        {
            return;
        }

        // Null parameters become an all-null record, so a relative OutputStruFolder then cannot be
        // resolved and no load file is found.
        var workingDir = parameters ?? new MorisonLoadParameters();

        var resultFilePath = GetStructuralResultFilePath(workingDir.RunWorkingDirectory);
        // With no load file, the path stays null and the counters stay zero, and
        // ValidateSimaParameters would then throw.
        if (string.IsNullOrWhiteSpace(resultFilePath))
        {
            return;
        }

        specification.MorisonLoadPath = resultFilePath;

        // All three time values are needed. If any one is missing, the load path is still set but
        // the schedule stays at zero.
        if (workingDir.Steps == null ||
            workingDir.TimeStep == null ||
            workingDir.StartTime == null)
        {
            return;
        }

        // A start time of zero or less is replaced by the time step, so StartTime 0 with TimeStep
        // 0.1 gives an initial time of 0.1. This keeps the initial time non-zero as long as the
        // step is non-zero.
        double initial = workingDir.StartTime.Value > 0.0
                 ? workingDir.StartTime.Value
                 : workingDir.TimeStep.Value;

        specification.MorisonLoadNumberOfSteps = workingDir.Steps.Value;
        specification.MorisonLoadTimeDelta = workingDir.TimeStep.Value;
        specification.MorisonLoadTimeInitial = initial;
    }

    public void ApplyResponseReconstruction(AnalysisSpecification specification, ReconstructionParameters parameters)
    {
        // Only the response-reconstruction route is implemented. A false flag always throws here.
        if (!parameters.ResponseReconstruction)
        {
            throw new NotSupportedException("Direct Analysis not supported");
        }

        // An existing RecToolInput is reused, so fields not set below keep their earlier values.
        var recInput = specification.ReconstructionInput ?? new RecToolInput();

        recInput.UseWaveElevationForDiffraction = ShouldUseWaveElevationForDiffraction(specification);

        // With OutputDirectory "out", the CSV files are prefixed "out/score".
        recInput.CsvFilePrefix = Path.Combine(parameters.OutputDirectory, "score");
        recInput.SmoothenResponseOutsideFrequencyRange = true;
        recInput.CreateSesamResultsInterfaceFile = parameters.GenerateResultsInterfaceFile;
        // Superelement 1 gives "<OutputDirectory>/R1.sin".
        recInput.SesamResultsInterfaceFileName = Path.Combine(parameters.OutputDirectory, $"R{_config.SuperElementNumber}.sin");
        recInput.IncludeWaveResponseDriftMotionCorrection = parameters.IncludeWaveResponseDriftMotionCorrection ?? false;
        recInput.ExtendResponseByConstantBelowSmallestFrequency = true;

        ApplyRFileTimeRange(ref recInput, parameters);
        ApplyLoadFactors(ref recInput, parameters);

        specification.ReconstructionInput = recInput;
    }

    /// <summary>
    /// The stop time is applied only together with a start time, so a stop time given alone is
    /// ignored. Bounds that are not given keep their existing values.
    /// </summary>
    internal static void ApplyRFileTimeRange(ref RecToolInput recInput, ReconstructionParameters parameters)
    {
        if (!parameters.StartTime.HasValue)
        {
            return;
        }

        recInput.IgnoreTimesSmallerThan = parameters.StartTime.Value;

        if (parameters.StopTime.HasValue)
        {
            recInput.IgnoreTimesLargerThan = parameters.StopTime.Value;
        }
    }

    /// <summary>
    /// Each factor is overwritten only when it is supplied. Otherwise the RecToolInput's current
    /// value stays.
    /// </summary>
    private static void ApplyLoadFactors(ref RecToolInput recInput, ReconstructionParameters parameters)
    {
        if (parameters.LoadFactorStatic.HasValue)
        {
            recInput.LoadFactorStatic = parameters.LoadFactorStatic.Value;
        }

        if (parameters.LoadFactorDynamic.HasValue)
        {
            recInput.LoadFactorDynamic = parameters.LoadFactorDynamic.Value;
        }
    }

    // Diffraction is reconstructed from Bladed excitation-force data. By default, that comes from SIMA wave
    // time-history or wave components. If only Bladed run artifacts are supplied (via SimaBladedFileName without SIMA),
    // pure-current excitation cannot be computed from wave data — skip diffraction reconstruction in that case.
    internal static bool ShouldUseWaveElevationForDiffraction(AnalysisSpecification specification)
    {
        if (!string.IsNullOrWhiteSpace(specification.BladedRunPath))
        {
            return false;
        }

        // With no Bladed run path, this is true when a wave time series is set or when no
        // components path is set. It is false only for a components path without a .wave path.
        return specification.SimaWavePath != null || string.IsNullOrWhiteSpace(specification.SimaWaveComponentsPath);
    }

    private string? GetStructuralResultFilePath(string? workingDir)
    {
        // With no structural output folder configured, no Morison load file is ever looked up.
        if (string.IsNullOrEmpty(_config.OutputStruFolder))
        {
            return null;
        }

        var pathToStruFolder = GetPathToStruFolder(workingDir);
        if (pathToStruFolder == null || !Directory.Exists(pathToStruFolder))
        {
            return null;
        }

        try
        {
            // Returns the first file named like L1.FEM or l12.sin. The regex matches
            // case-insensitively, and EnumerateFiles gives no guaranteed order, so with several
            // matches the one chosen depends on the file system.
            return Directory.EnumerateFiles(Path.Combine(pathToStruFolder), "*")
                            .FirstOrDefault(file => LoadFileRegex().IsMatch(Path.GetFileName(file)));
        }
        catch (Exception)
        {
            // Any enumeration error is treated the same as finding no file.
            return null;
        }
    }

    private string? GetPathToStruFolder(string? workingDir)
    {
        // A relative folder is resolved against the run working directory and gives null without
        // one. An absolute folder is used as-is, whatever the working directory.
        if (!Path.IsPathRooted(_config.OutputStruFolder))
        {
            if (!string.IsNullOrEmpty(workingDir))
            {
                return Path.Combine(workingDir, _config.OutputStruFolder);
            }

            return null;
        }

        return _config.OutputStruFolder;
    }

    [GeneratedRegex("^[Ll]\\d+\\.(FEM|SIN)$", RegexOptions.IgnoreCase)]
    private static partial Regex LoadFileRegex();

    private string RadiationFile(RadiationComponent component)
    {
        return $"Ra{component}R{_config.SuperElementNumber}";
    }

    private string UnitNodalFile()
    {
        return $"UnitNodalR{_config.SuperElementNumber}";
    }

    private string DiffractionFile()
    {
        return $"DiR{_config.SuperElementNumber}";
    }

    private string GetPrecomputedFilePath(string file)
    {
        // The bin flag overrides the output type. Otherwise Sif selects "sif" and every other type
        // selects "sin".
        var extension = _config.UseBinFilesForReconstruction ? "bin" : (_config.PrecomputeOutputType == OutputType.Sif ? "sif" : "sin");
        return Path.Combine(_config.PrecomputeOutputPath, file + "." + extension);
    }

    /// <summary>
    /// Throws when the Morison load path is empty or any of steps, time delta or initial time is
    /// zero. These are the values ApplyMorisonLoad leaves when the file or a time parameter is
    /// missing.
    /// </summary>
    public static void ValidateSimaParameters(AnalysisSpecification specification)
    {
        if (string.IsNullOrEmpty(specification.MorisonLoadPath))
        {
            throw new ArgumentException("Structural loads file not found although Morison loads should be included (Morison not executed?).");
        }

        if (specification.MorisonLoadNumberOfSteps == 0
            || specification.MorisonLoadTimeDelta == 0
            || specification.MorisonLoadTimeInitial == 0)
        {
            throw new ArgumentException("All time parameters (Steps, TimeStep, StartTime) must be provided to configure Morison load schedule.");
        }
    }
}
