namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

/// <summary>
/// Common interface for Select directives that pick element subsets.
/// </summary>
public interface IElementsSelection
{
    /// <summary>
    /// Controls which kind of element selection to apply.
    /// </summary>
    ElementsSelectionType Type { get; }

    /// <summary>
    /// Format as a SESAM directive string.
    /// </summary>
    string GetMoniker();
}
