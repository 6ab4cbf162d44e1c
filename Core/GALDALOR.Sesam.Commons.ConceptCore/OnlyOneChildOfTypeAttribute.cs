namespace GALDALOR.Sesam.Commons.ConceptCore;
using System;

/// <summary>
///     Class attribute used to designate that only one of the defined child types can exist.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class OnlyOneChildOfTypeAttribute : Attribute
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="OnlyOneChildOfTypeAttribute" /> class.
    /// </summary>
    /// <param name="childType">Type of the child.</param>
    public OnlyOneChildOfTypeAttribute(Type childType)
    {
        // A null type is accepted and stored as given.
        ChildType = childType;
    }

    /// <summary>
    ///     Gets the child type.
    /// </summary>
    /// <value>The type of the child.</value>
    public Type ChildType { get; private set; }
}
