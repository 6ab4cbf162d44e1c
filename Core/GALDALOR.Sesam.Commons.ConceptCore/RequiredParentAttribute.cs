namespace GALDALOR.Sesam.Commons.ConceptCore;

using System;

/// <summary>
///     A class attribute used to decorate concepts indicating that a concept is dependent of a given parent concept.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class RequiredParentAttribute : Attribute
{
    /// <summary>
    ///     The no types defined text
    /// </summary>
    private const string NoTypesDefined = "No types defined.";

    /// <summary>
    ///     Initializes a new instance of the <see cref="RequiredParentAttribute" /> class.
    /// </summary>
    /// <param name="types">The types.</param>
    public RequiredParentAttribute(params Type[] types)
    {
        // Null and empty lists throw at attribute construction, so a constructed attribute names
        // at least one parent type.
        if (types == null)
        {
            throw new ArgumentNullException("types");
        }

        if (types.Length == 0)
        {
            throw new ArgumentException(NoTypesDefined);
        }

        Types = types;
    }

    /// <summary>
    ///     Initializes a new instance of the <see ref="RequiredParentAttribute"/> class.
    /// </summary>
    /// <param name="requireDirectParent">When <c>true</c> the <paramref name="types"/> must be a proper parent class type. <c>False</c> makes it fail if there is no match on any parent class. </param>
    /// <param name="types"></param>
    public RequiredParentAttribute(bool requireDirectParent, params Type[] types)
    {
        if (types == null)
        {
            throw new ArgumentNullException("types");
        }

        if (types.Length == 0)
        {
            throw new ArgumentException(NoTypesDefined);
        }

        // The direct-parent flag is set only here; the other constructor leaves it false.
        RequireDirectParent = requireDirectParent;

        Types = types;
    }

    /// <summary>
    /// Gets or sets wether the <see cref="Types"/> must be the direct parent - or it should pass as long as the parent chain contains the required concept. 
    /// </summary>
    public bool RequireDirectParent { get; set; }

    /// <summary>
    ///     Gets the required parent concepts.
    /// </summary>
    /// <value>The types.</value>
    public Type[] Types { get; private set; }
}
