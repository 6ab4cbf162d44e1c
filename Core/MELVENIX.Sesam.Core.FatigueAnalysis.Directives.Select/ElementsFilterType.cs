/*
 * Element filter modes, matching the four HotspotSelectionType values in the same order.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

public enum ElementsFilterType
{
    Only,
    Include,
    Exclude,
    Unknown
}
