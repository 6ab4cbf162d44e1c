/*
 * Hotspot selection modes, with the same four names in the same order as ElementsFilterType.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public enum HotspotSelectionType
{
 Only,
 Include,
 Exclude,
 Unknown
}
