namespace MELVENIX.Sesam.RecTool.RecTool1;

/// <summary>
/// Represents a file paths to the input files required for RecTool.
/// </summary>
public class RecToolInputFiles
{
    /// <summary>
    /// Gets or sets the file path to the SIMA BL_Results directory.
    /// </summary>
    public string? BladedRunPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the SIMA wave input file.
    /// </summary>
    public string? SimaWavePath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the SIMA wave component input file. 
    /// </summary>
    public string? SimaWaveComponentsPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the SIMA motions result file.
    /// </summary>
    public string? SimaMotionsPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the SIMA drift motions result file.
    /// </summary>
    public string? SimaDriftMotionsPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the SIMA force result file.
    /// </summary>
    public string? SimaForcePath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the SIMA static force result file.
    /// </summary>
    public string? SimaStaticForcePath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Nodal unit responses file.
    /// <para> SymGrp=1 loading in Sesam. </para>
    /// </summary>
    public string? NodalUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Diffraction unit responses file.
    /// <para> SymGrp=2 loading in Sesam. </para>
    /// </summary>
    public string? DiffractionUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Radiation unit responses for translation in the x-direction file.
    /// <para> SymGrp=3 loading in Sesam. </para>
    /// </summary>
    public string? RadiationTxUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Radiation unit responses for translation in the y-direction file.
    /// <para> SymGrp=4 loading in Sesam. </para>
    /// </summary>
    public string? RadiationTyUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Radiation unit responses for translation in the z-direction file.
    /// <para> SymGrp=5 loading in Sesam. </para>
    /// </summary>
    public string? RadiationTzUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Radiation unit responses for rotation around the x-direction file.
    /// <para> SymGrp=6 loading in Sesam. </para>
    /// </summary>
    public string? RadiationRxUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Radiation unit responses for rotation around the y-direction file.
    /// <para> SymGrp=7 loading in Sesam. </para>
    /// </summary>
    public string? RadiationRyUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Radiation unit responses for rotation around the z-direction file.
    /// <para>SymGrp=8 loading in Sesam. </para>
    /// </summary>
    public string? RadiationRzUnitResponsesPath { get; set; }

    /// <summary>
    /// Gets or sets the path to the folder containing unit responses for file-based reconstruction.
    /// <para> SymGrp=9 loading in Sesam. </para>
    /// The file structure should follow SIMA output structure.
    /// </summary>
    public string? UnitResponseFolderPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the static response file.
    /// </summary>
    public string? StaticResponsePath { get; set; }

    /// <summary>
    /// Gets or sets the initial value of the Morison model time series.
    /// </summary>
    public double MorisonLoadTimeInitial { get; set; }

    /// <summary>
    /// Gets or sets the time step between each load instance.
    /// </summary>
    public double MorisonLoadTimeDelta { get; set; }

    /// <summary>
    /// Gets or sets the number of load instances.
    /// </summary>
    public int MorisonLoadNumberOfSteps { get; set; }

    /// <summary>
    /// Gets or sets the file path to the Morison load time series.
    /// </summary>
    public string? MorisonLoadPath { get; set; }

    /// <summary>
    /// Gets or sets the file path to the static Morison load file.
    /// </summary>
    public string? MorisonStaticLoadPath { get; set; }
}
