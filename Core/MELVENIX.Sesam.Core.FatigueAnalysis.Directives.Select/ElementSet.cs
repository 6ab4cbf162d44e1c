/*
 * Element selection by named set, moniker SET; ToString is empty, so SetName is not printed here.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class ElementSet : IElementsSelection
{
    public ElementsSelectionType Type { get; } = ElementsSelectionType.Set;
    public string SetName { get; set; }

    public string GetMoniker() => "SET";

    public override string ToString() => string.Empty;
}
