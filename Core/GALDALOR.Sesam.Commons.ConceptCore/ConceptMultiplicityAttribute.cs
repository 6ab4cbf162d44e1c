namespace GALDALOR.Sesam.Commons.ConceptCore;

using System;

/// <summary>
///     A class attribute used to decorate concepts indicating that a concept must occur a given number of times within the
///     parent.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ConceptMultiplicityAttribute : Attribute
{
    /// <summary>
    ///     Constructor.
    /// </summary>
    /// <param name="minimum">The minimum.</param>
    /// <param name="maximum">The maximum.</param>
    public ConceptMultiplicityAttribute(int minimum, int maximum)
    {
        // Neither bound is checked, so the minimum may exceed the maximum.
        Minimum = minimum;
        Maximum = maximum;
    }

    /// <summary>
    /// Gets the maximum.
    /// </summary>
    /// <value>The maximum.</value>
    public int Maximum { get; private set; }

    /// <summary>
    /// Gets the minimum.
    /// </summary>
    /// <value>The minimum.</value>
    public int Minimum { get; private set; }
}
