namespace MELVENIX.SesamX.SesamWorkflows.Enums;

/// <summary>
/// Output type: sif, sin or none
/// </summary>
public enum OutputType
{
    /// <summary>
    /// None means no results file is written.
    /// </summary>
    Sin,
    Sif,
    None
}
