using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;

#region Load Case Dirs

/// <summary>
/// A load case selection Execution Directive
/// </summary>
public class LoadCaseSelectionDirective : ExecutionDirective<ISelectable>
{
    /// <summary>
    /// The load case selection moniker
    /// </summary>
    /// <returns></returns>
    public override string GetMoniker()
    {
        // Same moniker as LoadCase; the two are told apart by type, not by keyword.
        return "LOAD-CASE";
    }

    /// <summary>
    /// Returns a readable string that represents this instance.
    /// </summary>
    /// <returns>A readable string that represents this instance</returns>
    public override string ToString()
    {
        // With both lists empty this yields the base text followed by two spaces; IDs always print
        // before names whatever order they were given in.
        return $"{base.ToString()} {string.Join(" ", LoadCaseIds)} {string.Join(" ", LoadCaseNames)}";
    }

    /// <summary>
    /// A list of load case IDs.
    /// </summary>
    public List<int> LoadCaseIds { get; set; } = new List<int>();

    /// <summary>
    /// A list of load case names.
    /// </summary>
    public List<string> LoadCaseNames { get; set; } = new List<string>();
}
#endregion
