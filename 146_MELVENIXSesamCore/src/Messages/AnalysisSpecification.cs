using MELVENIX.Sesam.RecTool.RecTool1;

namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// The base abstract record holding the information needed to perform an analysis.
/// </summary>
public abstract class AnalysisSpecification
{
    /// <summary>
    /// Relative path to the xml-file describing the model (relative to analysis root)
    /// </summary>
    public string? ModelFile { get; set; }
    
    /// <summary>
    /// Path to the Morison-load file (relative to analysis root).
    /// </summary>
    public string? MorisonLoadPath { get; set; }
    /// <summary>
    /// Number of steps from the MorisonLoadFile.
    /// </summary>
    public int MorisonLoadNumberOfSteps { get; set; }
    /// <summary>
    /// Time delta from the MorisonLoadFile.
    /// </summary>
    public double MorisonLoadTimeDelta { get; set; }
    /// <summary>
    /// Time initial from the MorisonLoadFile.
    /// </summary>
    public double MorisonLoadTimeInitial { get; set; }
    
    /// <summary>
    /// Path to the SIMA-wave file (.hyd) (relative to analysis root).
    /// </summary>
    public string? SimaWavePath { get; set; }
    
    /// <summary>
    /// Path to the SIMA-components file (relative to analysis root).
    /// </summary>
    public string? SimaWaveComponentsPath { get; set; }
    /// <summary>
    /// Path to the SIMA-motions file (.hdb) (relative to analysis root).
    /// </summary>
    public string? SimaMotionsPath { get; set; }
    
    /// <summary>
    /// Path to the SIMA-force file (relative to analysis root).
    /// </summary>
    public string? SimaForcePath { get; set; }
    
    // Wind
    /// <summary>
    /// Bladed runpath (relative to analysis root, the folder set in the SIMA-model).
    /// </summary>
    public string? BladedRunPath { get; set; }
    
    // Hydrodynamics
    /// <summary>
    /// Path the the Nodal Unit Responses (relative to analysis root).
    /// </summary>
    public string? NodalUnitResponsesPath { get; set; }
    /// <summary>
    /// Path the the Diffraction Unit Responses (relative to analysis root).
    /// </summary>
    public string? DiffractionUnitResponsesPath { get; set; }
    /// <summary>
    /// Path the the Radiation Tx Unit Responses (relative to analysis root).
    /// </summary>
    public string? RadiationTxUnitResponsesPath { get; set; }
    /// <summary>
    /// Path the the Radiation Ty Unit Responses (relative to analysis root).
    /// </summary>
    public string? RadiationTyUnitResponsesPath { get; set; }
    /// <summary>
    /// Path the the Radiation Tz Unit Responses (relative to analysis root).
    /// </summary>
    public string? RadiationTzUnitResponsesPath { get; set; }
    /// <summary>
    /// Path the the Radiation Rx Unit Responses (relative to analysis root).
    /// </summary>
    public string? RadiationRxUnitResponsesPath { get; set; }
    /// <summary>
    /// Path the the Radiation Ry Unit Responses (relative to analysis root).
    /// </summary>
    public string? RadiationRyUnitResponsesPath { get; set; }
    /// <summary>
    /// Path the the Radiation Rz Unit Responses (relative to analysis root).
    /// </summary>
    public string? RadiationRzUnitResponsesPath { get; set; }
    
    // Static structure
    /// <summary>
    /// Path to the Static Response (SIN) file (relative to analysis root).
    /// </summary>
    public string? StaticResponsePath { get; set; }
    
    // Reconstruction
    /// <summary>
    /// Path to a reconstruction-file describing loads to be reconstructed to be used in a ULS-reconstruction analysis.
    /// </summary>
    public RecToolInput? ReconstructionInput { get; set; }
}
