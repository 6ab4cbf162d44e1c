/*
 * GROUP element selection holding a first element, a last element and a step; ToString is empty,
 * so none of them is printed here.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class ElementGroup : IElementsSelection
{
    public ElementsSelectionType Type { get; } = ElementsSelectionType.Group;
    public int FirstElement { get; set; }
    public int LastElement { get; set; }
    public int Step { get; set; }

    public string GetMoniker() => "GROUP";

    public override string ToString() => string.Empty;
}
