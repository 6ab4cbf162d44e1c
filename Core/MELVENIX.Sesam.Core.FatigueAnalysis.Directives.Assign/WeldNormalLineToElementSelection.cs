namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

/// <summary>
/// Controls the type of selection of the elements to
/// assign a SCREENING welding normal line.
/// </summary>
public enum WeldNormalLineToElementSelection
{
    /// <summary>
    /// Automatically assigned to parametric joints with their default weld normal lines.
    /// </summary>
    Default,
    /// <summary>
    /// ElementId and ElementSet are chosen by the ElementName setter, numeric or not.
    /// </summary>
    ElementId,
    ElementSet
}
