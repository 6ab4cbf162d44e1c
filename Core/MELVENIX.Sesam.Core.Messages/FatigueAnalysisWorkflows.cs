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
    Full,

    /// <summary>
    /// Post-processing of displacement results on file only (the fatigue command's --post-proc).
    /// </summary>
    PostProcessingOnly,

    /// <summary>
    /// Displacements from a displacement source (a Sestra run): the run's name for the command's Full.
    /// </summary>
    DisplacementSource = Full,

    /// <summary>
    /// Displacements read from a results file: the run's name for the command's PostProcessingOnly.
    /// </summary>
    Reconstruction = PostProcessingOnly,

    /// <summary>
    /// A fatigue analysis requested through the API service: a full run, as the command's Full.
    /// </summary>
    FatigueAnalysis = Full
}
