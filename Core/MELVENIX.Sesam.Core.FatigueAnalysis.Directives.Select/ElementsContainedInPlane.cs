/*
 * Element selection by a plane given by node numbers, with an integer tolerance and moniker PLANE;
 * ToString is empty.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class ElementsContainedInPlane : IElementsSelection
{
    public ElementsSelectionType Type { get; } = ElementsSelectionType.Plane;

    /// <summary>
    /// Starts as three zeroed node slots; the setter accepts any array, so it does not enforce the
    /// length.
    /// </summary>
    public int[] Nodes { get; set; } = new int[3];
    public int Tolerance { get; set; }

    public string GetMoniker() => "PLANE";

    public override string ToString() => string.Empty;
}
