namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// Workflows for QUETAP-based ULS analysis.
/// </summary>
public enum UlsAnalysisWorkflows
{
    /// <summary>
    /// First member and therefore the default value, so a WorkflowType that is never set reads as
    /// None.
    /// </summary>
    None,

    /// <summary>
    /// No OBBEBEX-CG-0128 analysis, only some basic checking. 
    /// </summary>
    Simplified,

    /// <summary>
    /// Includes OBBEBEX-CG-0128 analsysis and all necessary reconstruction.
    /// </summary>
    Full
}
