namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// Workflows for fatigue analysis, selected through FatigueExecutionOptions.WorkflowType.
/// </summary>
public enum FatigueAnalysisWorkflows
{
    /// <summary>
    /// Default value when WorkflowType is left unset.
    /// </summary>
    None,
    /// <summary>
    /// Starts from displacements rather than running the full analysis.
    /// </summary>
    RunFromDisplacements,
    
    /// <summary>
    /// Full analysis. Includes running reconstruction.
    /// </summary>
    Full
}
