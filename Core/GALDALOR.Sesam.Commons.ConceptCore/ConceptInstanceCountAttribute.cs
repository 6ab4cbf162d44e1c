using System;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
///     A class attribute used to decorate concepts indicating that a concept must be declared a certain number of times
///     within the parent.
/// </summary>
[AttributeUsage(AttributeTargets.Class )]
public class ConceptInstanceCountAttribute : Attribute
{
    /// <summary>
    ///     Constructor. <paramref name="minimum" /> and <paramref name="maximum" /> is combinations of -1 and 1 only.
    /// </summary>
    /// <param name="minimum">The minimum.</param>
    /// <param name="maximum">The maximum.</param>
    public ConceptInstanceCountAttribute(int minimum, int maximum)
    {
        // Per the summary only -1 and 1 are meant here, but nothing enforces it.
        Minimum = minimum;
        Maximum = maximum;
    }

    /// <summary>
    ///     Gets the maximum number of instances.
    /// </summary>
    public int Maximum { get; private set; }

    /// <summary>
    ///     Gets the minimum number of instances.
    /// </summary>
    public int Minimum { get; private set; }
}
