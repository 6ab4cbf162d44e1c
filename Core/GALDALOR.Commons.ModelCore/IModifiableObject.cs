namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Defines an interface for objects that keeps modify state.
    /// </summary>
    public interface IModifiableObject
    {
        /// <summary>
        /// Gets or sets an indicator for whether or not an object is modified.
        /// </summary>
        bool IsModified { get; set; }
    }
}
