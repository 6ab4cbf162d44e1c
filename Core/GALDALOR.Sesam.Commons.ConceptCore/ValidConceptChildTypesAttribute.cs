namespace GALDALOR.Sesam.Commons.ConceptCore;

using System;

/// <summary>
///     Class attribute used to designate which concept types are allowed as children.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class ValidConceptChildTypesAttribute : Attribute
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="ValidConceptChildTypesAttribute" /> class.
    /// </summary>
    /// <param name="types">The types.</param>
    public ValidConceptChildTypesAttribute(params Type[] types)
    {
        // A constructed attribute always lists at least one child type.
        if (types == null)
        {
            throw new ArgumentNullException("types");
        }

        if (types.Length == 0)
        {
            throw new ArgumentException("No types defined.");
        }

        Types = types;
    }

    /// <summary>
    ///     Gets the child types.
    /// </summary>
    /// <value>The types.</value>
    public Type[] Types { get; private set; }
}
