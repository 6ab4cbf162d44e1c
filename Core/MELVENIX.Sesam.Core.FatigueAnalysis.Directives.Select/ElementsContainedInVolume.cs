/*
 * Element selection by a volume given by a float pair for each of X, Y and Z, with moniker VOLUME;
 * ToString is empty.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class ElementsContainedInVolume : IElementsSelection
{
    public ElementsSelectionType Type { get; } = ElementsSelectionType.Volume;
    public (float, float) X { get; set; }
    public (float, float) Y { get; set; }
    public (float, float) Z { get; set; }

    public string GetMoniker() => "VOLUME";

    public override string ToString() => string.Empty;
}
