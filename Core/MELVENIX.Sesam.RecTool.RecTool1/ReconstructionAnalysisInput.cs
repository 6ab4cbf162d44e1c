namespace MELVENIX.Sesam.RecTool.RecTool1;

/// <summary>
/// Provides input parameters for a Rectool 1 analysis run, including file paths for various simulation outputs.
/// </summary>
/// <remarks>
/// This class serves as a base for configuring reconstruction analysis inputs. Derived classes may specify additional requirements or behaviors. Users should set all relevant file paths before executing an analysis to ensure correct results.
/// </remarks>
public abstract class ReconstructionAnalysisInput
{
    /// <summary>
    /// Gets or sets the file path to the Morison load model used in the analysis.
    /// </summary>
    public string? MorisonLoadPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the static Morison load results.
    /// </summary>
    public string? MorisonStaticLoadPath { get; set; }

    /// <summary>
    /// Gets or sets the number of time steps used in Morison load calculations.
    /// </summary>
    public int MorisonLoadNumberOfSteps { get; set; }

    /// <summary>
    /// Gets or sets the time increment, in seconds, between successive steps in the Morison load model.
    /// </summary>
    public double MorisonLoadTimeDelta { get; set; }

    /// <summary>
    /// Gets or sets the initial simulation time, in seconds, used for Morison load calculations.
    /// </summary>
    public double MorisonLoadTimeInitial { get; set; }

    /// <summary>
    /// Gets or sets the file path to the SIMA wave data used for simulation input.
    /// </summary>
    public string? SimaWavePath { get; set; }

    /// <summary>
    /// Gets or sets the file path containing SIMA wave component data used in the analysis.
    /// </summary>
    public string? SimaWaveComponentsPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the SIMA motion data used in the analysis.
    /// </summary>
    public string? SimaMotionsPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the SIMA force data used in the analysis.
    /// </summary>
    public string? SimaForcePath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the SIMA static force data used in the analysis.
    /// </summary>
    public string? SimaStaticForcePath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the SIMA BL_Results directory.
    /// </summary>
    public string? BladedRunPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the SIMA drift motion data used in the analysis.
    /// </summary>
    public string? SimaDriftMotionsPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Nodal unit responses used in the analysis.
    /// </summary>
    public string? NodalUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Diffraction unit responses used in the analysis.
    /// </summary>
    public string? DiffractionUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Radiation unit responses for translation in the x-direction.
    /// </summary>
    public string? RadiationTxUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Radiation unit responses for translation in the y-direction.
    /// </summary>
    public string? RadiationTyUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Radiation unit responses for translation in the z-direction.
    /// </summary>
    public string? RadiationTzUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Radiation unit responses for rotation around the x-direction.
    /// </summary>
    public string? RadiationRxUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Radiation unit responses for rotation around the y-direction.
    /// </summary>
    public string? RadiationRyUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Radiation unit responses for rotation around the z-direction.
    /// </summary>
    public string? RadiationRzUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the folder containing unit responses for file-based reconstruction.
    /// </summary>
    public string? UnitResponseFolderPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the folder containing static response results.
    /// </summary>
    public string? StaticResponsePath { get; set; }

    /// <summary>
    /// Gets or sets a reference to an existing <see cref="RecToolInput"/> object to be reused during analysis.
    /// This allows for the reuse of large unit response arrays between reconstructions.  
    /// If set to null, a new <see cref="RecToolInput"/> object will be created.
    /// </summary>
    /// <remarks>
    /// Note that the <see cref="RecToolInput"/> is not updated by the analysis, meaning that the analysis parameters must be set explicitly in  <see cref="RecToolInput"/>.
    /// Furthermore, the reused <see cref="RecToolInput"/> must correspond to a fatigue model with the same bladed file dependency, ie. same number of nodes and directions.
    /// </remarks>
    public RecToolInput? ReconstructionInput { get; set; }
}
