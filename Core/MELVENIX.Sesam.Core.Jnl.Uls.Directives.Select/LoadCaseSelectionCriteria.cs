namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;

#region Load Case Classes

/// <summary>
/// Defines the criteria for selecting a load case, including the filter type and the specific load case selection.
/// </summary>
public class LoadCaseSelectionCriteria
{
    /// <summary>
    /// The filter type that determines how load cases are filtered.
    /// </summary>
    public LoadCaseFilterType LoadCaseFilterType { get; set; }

    /// <summary>
    /// The selection criteria for identifying specific load cases.
    /// </summary>
    public ILoadCaseSelection LoadCaseSelection { get; set; }
}

#endregion
