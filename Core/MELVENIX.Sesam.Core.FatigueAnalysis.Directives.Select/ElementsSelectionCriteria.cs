/*
 * Pairs a filter type with one element selection; both Elements and SetElements hold one.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public class ElementsSelectionCriteria
{
    public ElementsFilterType ElementFilterType { get; set; }
    public IElementsSelection ElementsSelection { get; set; }
}
