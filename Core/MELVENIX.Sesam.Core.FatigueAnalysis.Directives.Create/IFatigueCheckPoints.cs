namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

/// <summary>
/// Defines the kind of 'create checkpoints' directive
/// </summary>
public interface IFatigueCheckPoints
{
    /// <summary>
    /// Controls the kind of checkpoints to automatically generate for an analysis.
    /// </summary>
    CreationType Type { get; }
}
