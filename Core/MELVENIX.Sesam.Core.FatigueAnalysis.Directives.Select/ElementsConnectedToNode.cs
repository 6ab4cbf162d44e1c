/*
 * Selection of elements connected to one node number, moniker CONNECTED-TO-NODE; ToString is
 * empty, so the node is not printed.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class ElementsConnectedToNode : IElementsSelection
{
    public ElementsSelectionType Type { get; } = ElementsSelectionType.ConnectedToNode;
    public int Node { get; set; }

    public string GetMoniker() => "CONNECTED-TO-NODE";

    public override string ToString() => string.Empty;
}
