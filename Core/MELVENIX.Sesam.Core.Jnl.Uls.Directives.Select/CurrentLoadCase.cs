namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;

/// <summary>
/// A selection load case definition
/// </summary>
public class CurrentLoadCase : ILoadCaseSelection
{
    /// <summary>
    /// The const type
    /// </summary>
    public LoadCaseSelectionType Type { get; } = LoadCaseSelectionType.Current;
}
