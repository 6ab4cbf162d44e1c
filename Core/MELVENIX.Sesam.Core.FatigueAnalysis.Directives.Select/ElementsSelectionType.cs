/*
 * Element selection kinds, returned by IElementsSelection.Type for select directives that pick
 * subsets of elements.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public enum ElementsSelectionType
{
    Name,
    Current,
    All,
    Set,
    Group,
    Plane,
    Volume,
    ConnectedToNode,
    ElementType,
    WithMaterial,
    WithThickness,
    WithSnCurve
}
