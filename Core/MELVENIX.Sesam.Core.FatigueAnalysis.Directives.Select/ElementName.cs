/*
 * Element selection by name; its Type keeps the enum default and its moniker is empty.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class ElementName : IElementsSelection
{
    public ElementsSelectionType Type { get; }
    public string Name { get; set; }

    public string GetMoniker() => string.Empty;
}
