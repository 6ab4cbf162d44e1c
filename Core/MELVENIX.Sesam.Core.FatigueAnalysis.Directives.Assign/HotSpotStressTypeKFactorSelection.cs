namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

/// <summary>
/// How are stress concentration and intensity factors assigned to a selected element
/// or set of elements.
/// </summary>
public enum HotSpotStressTypeKFactorSelection
{
    /// <summary>
    /// This is the global K-factor selection for parametric joints in different regions.
    /// </summary>
    Default,
    /// <summary>
    /// Every value other than Default picks nodes, not elements.
    /// </summary>
    NodeId,
    NodeSet,
    Predicate
}
