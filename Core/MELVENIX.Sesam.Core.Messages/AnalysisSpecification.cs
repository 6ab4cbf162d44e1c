namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// Base analysis specification class for Buckling and Fatigue analyses
/// </summary>
public abstract class AnalysisSpecification: RecTool.RecTool1.ReconstructionAnalysisInput
{
    /// <summary>
    /// File path to the model set by the user. Can be a Sestra or Xtract file.
    /// </summary>
    public string? ModelFile { get; set; }
}
