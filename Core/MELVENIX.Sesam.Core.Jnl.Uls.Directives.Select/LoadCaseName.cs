namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;

/// <summary>
/// A load case name definition
/// </summary>
public class LoadCaseName : ILoadCaseSelection
{
    /// <summary>
    /// The const type
    /// </summary>
    public LoadCaseSelectionType Type => LoadCaseSelectionType.Name;

    /// <summary>
    /// The load case name
    /// </summary>
    public string Name { get; set; }
}
