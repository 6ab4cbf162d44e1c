namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

/// <summary>
/// Selection strategies for applying SN curves to elements
/// </summary>
public enum SnCurveSelection
{
    /// <summary>
    /// Default is the first member, so it is also the zero value.
    /// </summary>
    Default,
    ElementId,
    ElementSet,
    Predicate
}
