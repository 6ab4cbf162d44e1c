namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.File;

/// <summary>
/// Supported file types enumeration.
/// </summary>
public enum FileType
{
    /// <summary>
    /// Joint .sin.direct_access.
    /// </summary>
    SinDirectAccess,
    /// <summary>
    /// Joint Sin Creator File.
    /// </summary>
    CapacityModel,
    /// <summary>
    /// Unknown file type.
    /// </summary>
    UnKnown,
}
