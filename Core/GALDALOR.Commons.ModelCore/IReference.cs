namespace GALDALOR.Commons.ModelCore
{
    using System;

    /// <summary>
    /// Reference interface that defines operations to be performed on a potentially unresolved referenceformation.
    /// </summary>
    public interface IReference
    {
        /// <summary>
        /// Gets or sets the unique identifier (not null).
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// For non null reference, this returns the value of the referenced value object.
        /// For null reference, this should return null.
        /// For an unresolved reference, this should return null.
        /// </summary>
        object Value { get; }

        /// <summary>
        /// This method returns the type of the concerete type of the IRelationalObject that this IReference references.
        /// </summary>
        Type GetReferencedType();

        /// <summary>
        /// Resolves the reference in the hierarchy of given value object.
        /// </summary>
        /// <param name="source">The value object where reference is found for resolution.</param>
        /// <returns>True if reference is resolved, false otherwise.</returns>
        bool Resolve(IRelationalObject source);
    }
}
