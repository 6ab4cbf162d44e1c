/*
 * Element selection of the Current type, with moniker CURRENT and a ToString that returns an empty
 * string.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class CurrentElement : IElementsSelection
{
    public ElementsSelectionType Type { get; } = ElementsSelectionType.Current;

    public string GetMoniker() => "CURRENT";

    public override string ToString() => string.Empty;
}
