/*
 * Chooses how StressTypeKFactors targets elements. Its ElementName setter picks ElementId, Default
 * or ElementSet, and AppliesToElements picks Predicate.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

public enum StressTypeKFactorSelection
{
    Default,
    ElementId,
    ElementSet,
    Predicate
}
