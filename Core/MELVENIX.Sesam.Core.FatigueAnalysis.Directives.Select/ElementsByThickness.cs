/*
 * Element selection by a thickness value, moniker WITH-THICKNESS; ToString is empty, so the value
 * is not printed.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class ElementsByThickness : IElementsSelection
{
    public ElementsSelectionType Type { get; } = ElementsSelectionType.WithThickness;
    public float Thickness { get; set; }

    public string GetMoniker() => "WITH-THICKNESS";

    public override string ToString() => string.Empty;
}
