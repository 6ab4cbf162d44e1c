/*
 * Element selection by material name, moniker WITH-MATERIAL; ToString is empty, so the name is not
 * printed.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class ElementsByMaterial : IElementsSelection
{
    public ElementsSelectionType Type { get; } = ElementsSelectionType.WithMaterial;
    public string MaterialName { get; set; }

    public string GetMoniker() => "WITH-MATERIAL";

    public override string ToString() => string.Empty;
}
