/*
 * Element selection by S-N curve name, moniker WITH-SN-CURVE; ToString is empty, so the name is
 * not printed.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class ElementsBySnCurve : IElementsSelection
{
    public ElementsSelectionType Type { get; } = ElementsSelectionType.WithSnCurve;
    public string SnCurveName { get; set; }

    public string GetMoniker() => "WITH-SN-CURVE";

    public override string ToString() => string.Empty;
}
