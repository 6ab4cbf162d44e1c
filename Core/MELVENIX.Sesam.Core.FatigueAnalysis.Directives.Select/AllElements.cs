/*
 * Selection covering all elements, with moniker ALL and an empty ToString.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class AllElements : IElementsSelection
{
    public ElementsSelectionType Type { get; } = ElementsSelectionType.All;

    public string GetMoniker() => "ALL";

    public override string ToString() => string.Empty;
}
