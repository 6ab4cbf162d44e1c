namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

/// <summary>
/// Controls whether to open a new fatigue results dump file, or append to an old one,
/// if the name matches an existing one.
/// </summary>
public enum FileStatus
{
    /// <summary>
    /// New is the zero value.
    /// </summary>
    New,
    Old,
}
