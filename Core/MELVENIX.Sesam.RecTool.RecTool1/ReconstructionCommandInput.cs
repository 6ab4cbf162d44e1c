namespace MELVENIX.Sesam.RecTool.RecTool1;

/// <summary>
/// Represents the input settings required for command-based model reconstruction analysis.
/// </summary>
/// <remarks>
/// Use this class to specify the paths to response files and model definitions for reconstructing analysis results using command line operations. All properties must be valid file paths or arrays of strings as appropriate. This class is typically used as an argument when initiating a model reconstruction analysis.
/// </remarks>
public class ReconstructionCommandInput : ReconstructionAnalysisInput
{
    /// <summary>
    /// Gets or sets the array of named element sets to include in the model or simulation. If set to null,
    /// default behaviour is to include all element groups.
    /// </summary>
    public string[]? NamedElementSets { get; set; }

    /// <summary>
    /// Gets or sets the path to the SESAM model (FEModel.mod) file to be loaded.
    /// </summary>
    /// <remarks>
    /// The specified file must exist and be accessible at the provided path. This file is typically required to initialize or configure the reconstruction nodal forces process.
    /// </remarks>
    public string? ModelFile { get; set; }
}
