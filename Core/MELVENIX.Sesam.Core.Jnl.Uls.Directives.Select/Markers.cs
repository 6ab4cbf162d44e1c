namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;

#region Enums

/// <summary>
/// Specifies the filter type used for load case selection.
/// </summary>
public enum LoadCaseFilterType
{
    /// <summary>
    /// Include
    /// </summary>
    Include,
    /// <summary>
    /// Only
    /// </summary>
    Only,
    /// <summary>
    /// Exclude
    /// </summary>
    Exclude,
    /// <summary>
    /// Unknown
    /// </summary>
    Unknown
}

/// <summary>
/// Specifies the selection type used for identifying load cases.
/// </summary>
public enum LoadCaseSelectionType
{
    /// <summary>
    /// Load case name.
    /// </summary>
    Name,

    /// <summary>
    /// Load case selection of current load case.
    /// </summary>
    Current
}

#endregion
