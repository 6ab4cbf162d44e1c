namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// The allowed workflows for a fatigue run, when starting from
/// raw results.
/// </summary>
public enum FatigueAnalysisWorkflows
{
    /// <summary>
    /// No analysis should be run.
    /// </summary>
    None,
    
    /// <summary>
    /// Runs the workflow from displacements are on disk.
    /// This setting obsoletes the setting <see cref="PostProcessingAnalysisOptions.InputRootDirectory"/>.
    /// </summary>
    RunFromDisplacements,
    
    /// <summary>
    /// Full analysis with local usage factors and pulsation/vibration results.
    /// </summary>
    Full
}
