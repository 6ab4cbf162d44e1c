namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

/// <summary>
/// How is the stress normal to a welding normal line assigned to a set of checkpoints.
/// </summary>
public enum WeldNormalLineToCheckpointSetSelection
{
    /// <summary>
    /// Directive is assigned to the default checkpoint set.
    /// </summary>
    Default,
    /// <summary>
    /// Directive is assigned to a named set of checkpoints.
    /// </summary>
    CheckpointSet
}
