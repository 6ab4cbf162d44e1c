using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;

#region Element Dir
/// <summary>
/// A load case selection
/// </summary>
public class LoadCase : ExecutionDirective<ISelectable>, ISelectable
{
    /// <summary>
    /// The load case selection criteria
    /// </summary>
    public LoadCaseSelectionCriteria LoadCaseSelectionCriteria { get; set; }

    /// <summary>
    /// Gets the moniker of the directive.
    /// </summary>
    /// <returns>The moniker.</returns>
    public override string GetMoniker()
    {
        // Shares the moniker LOAD-CASE with LoadCaseSelectionDirective.
        return "LOAD-CASE";
    }

    /// <summary>
    /// Returns a readable string that represents this instance.
    /// </summary>
    /// <returns>The readable string that represents this instance.</returns>
    public override string ToString()
    {
        // Prints nothing, so this directive cannot be written back to journal text;
        // LoadCaseSelectionCriteria is not rendered.
        return string.Empty;
    }
}
#endregion
