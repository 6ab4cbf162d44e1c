/*
 * Builds the Uls analysis input for a DLC run and the options that drive that run. The constructor
 * creates one AnalysisProviderHelper from the model's precompute settings.
 * GetUlsAnalysisSpecification fills a new specification through that helper in the order SIMA,
 * common fields, Morison loads, reconstruction, and records the result as LastInputSpecification.
 * ApplyDlcParameters takes a specification that already exists and redoes only the per-DLC parts
 * for another DLC. Output locations are resolved through the execution configuration's
 * GetOutputDirectory.
 */
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.RecTool.RecTool1;
using MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.ExecutionModel;

public class UlsAnalysisSpecificationProvider
{
    private UlsModelConfiguration ModelConfiguration;
    private AnalysisExecutionConfiguration ExecutionConfiguration;
    /// <summary>
    /// Built once in the constructor from the model configuration values read at that moment, and
    /// shared by both specification-building methods.
    /// </summary>
    private readonly AnalysisProviderHelper analysisHelper;

    public UlsAnalysisSpecificationProvider(UlsModelConfiguration modelConfig, AnalysisExecutionConfiguration executionConfig)
    {
        this.ModelConfiguration = modelConfig;
        this.ExecutionConfiguration = executionConfig;
        this.analysisHelper = new AnalysisProviderHelper(
            new PrecomputeConfiguration(
                modelConfig.WorkspacePath,
                modelConfig.SuperElementNumber,
                modelConfig.PrecomputeOutputPath,
                modelConfig.PrecomputeOutputType,
                modelConfig.OutputStruFolder,
                modelConfig.UseBinFilesForReconstruction));
    }

    /// <summary>
    /// Gets a value indicating whether Morison loads are included.
    /// </summary>
    public bool IncludeMorisonLoads
        => this.ModelConfiguration.IncludeMorisonLoads;

    /// <summary>
    /// Null until the first GetUlsAnalysisSpecification call, then replaced by each call with the
    /// Lazy it returned; ApplyDlcParameters leaves it unchanged.
    /// </summary>
    public Lazy<UlsAnalysisSpecification>? LastInputSpecification { get; private set; }

    #region UlsAnalysisSpecificationProvider
    /// <summary>
    /// The optional subfolder is joined to the load case directory before it is resolved: for "run"
    /// and "A" the result is GetUlsOutputDirectory("run/A") joined with "SesamCore_buckling.jnl".
    /// </summary>
    public string GenerateJnlFilePath(string loadCaseOutputDirectory, string? subFolderName = null)
        => Path.Combine(
            subFolderName is { } ? GetUlsOutputDirectory(Path.Combine(loadCaseOutputDirectory, subFolderName))
                                  : GetUlsOutputDirectory(loadCaseOutputDirectory),
            "SesamCore_buckling.jnl");

    public string GetUlsOutputDirectory(string? dlcWorkingDirectory)
        => this.ExecutionConfiguration.GetOutputDirectory(dlcWorkingDirectory);

    /// <summary>
    /// Returns the last segment of the working directory, so "work/conceptA" gives "conceptA"; a
    /// path ending in a separator gives an empty string.
    /// </summary>
    public string GetConceptSubFolderName()
        => Path.GetFileName(this.ExecutionConfiguration.WorkingDirectory);

    /// <summary>
    /// The specification is built eagerly, here, and the returned Lazy only hands back that
    /// instance.
    /// </summary>
    public virtual Lazy<UlsAnalysisSpecification> GetUlsAnalysisSpecification(UlsDlcAnalysisParameters dlcParameters)
    {
        var ulsOutputDirectory = this.GetUlsOutputDirectory(dlcParameters.UlsWorkingDirectory);

        var specification = new UlsAnalysisSpecification
        {
            ModelFile = this.ModelConfiguration.ModelFile,
            UlsModelFile = this.ModelConfiguration.UlsModelFile,
            StaticResponsePath = null,
            LoadFile = null,
            UlsCommandFile = dlcParameters.UlsCommandFile,
            ReconstructionInput = new RecToolInput()
        };

        // SIMA values go in before the common fields and the Morison and reconstruction settings;
        // the reconstruction step receives a RecToolInput that is already created.
        this.analysisHelper.ApplySimaParameters(
            specification,
            new SimaParameters(dlcParameters.SimaFolder, dlcParameters.SimaBladedFileName, this.ExecutionConfiguration.IncludeWaveResponseDriftMotionCorrection));

        this.analysisHelper.ApplyCommonFields(specification);

        this.analysisHelper.ApplyMorisonLoad(
            specification,
            this.ModelConfiguration.IncludeMorisonLoads,
            new MorisonLoadParameters(
                dlcParameters.RunWorkingDirectory,
                dlcParameters.StartTime,
                this.ExecutionConfiguration.TimeStep,
                this.ExecutionConfiguration.Steps));

        // Apply Reconstruction parameters
        this.analysisHelper.ApplyResponseReconstruction(
            specification,
            new ReconstructionParameters(
                this.ExecutionConfiguration.ResponseReconstruction,
                this.ExecutionConfiguration.GenerateResultsInterfaceFile,
                this.ExecutionConfiguration.IncludeWaveResponseDriftMotionCorrection,
                dlcParameters.LoadFactorStatic,
                dlcParameters.LoadFactorDynamic,
                ulsOutputDirectory,
                dlcParameters.StartTime,
                dlcParameters.Duration));

        // Value yields this same object, so changes made later through ApplyDlcParameters are
        // visible to holders of this Lazy.
        var lazySpecification = new Lazy<UlsAnalysisSpecification>(() => specification);

        this.LastInputSpecification = lazySpecification;
        return lazySpecification;
    }

    /// <summary>
    /// Reuses a built specification for another DLC: the command file, SIMA and Morison inputs are
    /// always reapplied, and the reconstruction input is patched in place when one is present.
    /// </summary>
    public virtual void ApplyDlcParameters(UlsAnalysisSpecification specification, UlsDlcAnalysisParameters dlcParameters)
    {
        specification.UlsCommandFile = dlcParameters.UlsCommandFile;

        this.analysisHelper.ApplySimaParameters(
            specification,
            new SimaParameters(dlcParameters.SimaFolder, dlcParameters.SimaBladedFileName, this.ExecutionConfiguration.IncludeWaveResponseDriftMotionCorrection));

        this.analysisHelper.ApplyMorisonLoad(
            specification,
            this.ModelConfiguration.IncludeMorisonLoads,
            new MorisonLoadParameters(
                dlcParameters.RunWorkingDirectory,
                dlcParameters.StartTime,
                this.ExecutionConfiguration.TimeStep,
                this.ExecutionConfiguration.Steps));

        var ulsOutputDirectory = this.GetUlsOutputDirectory(dlcParameters.UlsWorkingDirectory);

        // Update Reconstruction parameters
        if (specification.ReconstructionInput is not { } reconstructionInput)
        {
            // With no reconstruction input, the CSV prefix, results file, load factors and time
            // range are left untouched.
            return;
        }

        reconstructionInput.CsvFilePrefix = Path.Combine(ulsOutputDirectory, "score");
        // The results interface file is named after the superelement number, so superelement 3
        // gives "R3.sin" inside the Uls output directory.
        reconstructionInput.SesamResultsInterfaceFileName = Path.Combine(ulsOutputDirectory, $"R{this.ModelConfiguration.SuperElementNumber}.sin");

        // A null load factor keeps the value already in the reconstruction input instead of
        // resetting it.
        if (dlcParameters.LoadFactorStatic.HasValue)
        {
            reconstructionInput.LoadFactorStatic = dlcParameters.LoadFactorStatic.Value;
        }

        if (dlcParameters.LoadFactorDynamic.HasValue)
        {
            reconstructionInput.LoadFactorDynamic = dlcParameters.LoadFactorDynamic.Value;
        }

        // Evaluated after the SIMA and Morison values have been reapplied, so it reads the updated
        // specification.
        var includeWaveDiffraction = AnalysisProviderHelper.ShouldUseWaveElevationForDiffraction(specification);

        reconstructionInput.UseWaveElevationForDiffraction = includeWaveDiffraction;

        AnalysisProviderHelper.ApplyRFileTimeRange(
            ref reconstructionInput,
            new ReconstructionParameters(
                this.ExecutionConfiguration.ResponseReconstruction,
                this.ExecutionConfiguration.GenerateResultsInterfaceFile,
                this.ExecutionConfiguration.IncludeWaveResponseDriftMotionCorrection,
                dlcParameters.LoadFactorStatic,
                dlcParameters.LoadFactorDynamic,
                ulsOutputDirectory,
                dlcParameters.StartTime,
                dlcParameters.Duration));

        // The local was passed by ref and may have been replaced, so it is written back to the
        // specification.
        specification.ReconstructionInput = reconstructionInput;
    }

    /// <summary>
    /// Only reconstruction mode is supported; with ResponseReconstruction off the call throws
    /// before any options are returned.
    /// </summary>
    public virtual UlsAnalysisOptions GetUlsAnalysisOptions(string dlcWorkingDirectory)
    {
        var analysisOptions = new UlsAnalysisOptions { WorkingDirectory = this.GetUlsOutputDirectory(dlcWorkingDirectory) };

        if (this.ExecutionConfiguration.ResponseReconstruction)
        {
            analysisOptions.Reconstruction = true;
        }
        else
        {
            throw new NotSupportedException("Direct Analysis not supported");
        }

        analysisOptions.DegreeOfParallelism = this.ExecutionConfiguration.DegreeOfParallelism;
        analysisOptions.ProgressReporting = true;

        return analysisOptions;
    }
    #endregion
}
