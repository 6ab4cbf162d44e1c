using System;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
///     Defines concept hierarchy levels in order to restrict that a given concept can only exist at a give hierarchy level
///     (root is level 0).
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ConceptHierarchyLevelAttribute : Attribute
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="ConceptHierarchyLevelAttribute" /> class.
    /// </summary>
    /// <param name="maximum">The maximum.</param>
    public ConceptHierarchyLevelAttribute(int maximum)
    {
        // Root is level zero; the value is stored without range checks.
        Maximum = maximum;
    }

    /// <summary>
    ///     Gets the maximum hierarchy level.
    /// </summary>
    public int Maximum { get; private set; }
}
