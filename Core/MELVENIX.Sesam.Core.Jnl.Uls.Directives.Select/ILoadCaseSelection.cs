namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;

/// <summary>
/// Represents the selection of of load case.
/// </summary>
public interface ILoadCaseSelection
{
    /// <summary>
    /// The type of load Case Selection
    /// </summary>
    public LoadCaseSelectionType Type { get; }
}
