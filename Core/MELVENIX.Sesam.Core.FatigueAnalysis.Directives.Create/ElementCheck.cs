/*
 * Check point definition of the element check kind; Type starts as ElementCheck but, unlike the
 * identification types, stays settable.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public class ElementCheck : IFatigueCheckPoints
{
    public CreationType Type { get; set; } = CreationType.ElementCheck;
    public CoordinateSystemType CoordinateSystemType { get; set; }
    public CheckPointsSelectionType CheckPointsSelectionType { get; set; }
    public ElementCheckType ElementCheckType { get; set; }
}
