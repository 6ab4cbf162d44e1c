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
    Full,

    /// <summary>
    /// Code check with a Sestra run (the uls command's default).
    /// </summary>
    CodeCheckWithSestraRun,

    /// <summary>
    /// Post-processing with displacements from a local displacement provider.
    /// </summary>
    PostProcessLocalDisplacementProvider,

    /// <summary>
    /// A Sestra run first, then post-processing with a local displacement provider: the run's name for
    /// the command's CodeCheckWithSestraRun.
    /// </summary>
    PreProcessWithSestraLocalDisplacementProvider = CodeCheckWithSestraRun
}
