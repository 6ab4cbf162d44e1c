/*
 * Element selection by element type name, moniker ELEMENT-TYPE; ToString is empty, so the type is
 * not printed.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class ElementsByElementType : IElementsSelection
{
    public ElementsSelectionType Type { get; } = ElementsSelectionType.ElementType;
    public string ElementType { get; set; }

    public string GetMoniker() => "ELEMENT-TYPE";

    public override string ToString() => string.Empty;
}
