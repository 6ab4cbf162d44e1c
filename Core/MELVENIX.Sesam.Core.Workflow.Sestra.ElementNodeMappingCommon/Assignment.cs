namespace MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon
{
    /// <summary>
    /// Class representing an assignment of a value of type <see cref="T"/> (assigned values may be null).
    /// </summary>
    /// <typeparam name="T">Type to be assigned.</typeparam>
    public abstract class Assignment<T>
    {
        /// <summary>
        /// Value may be null. ElementMapper treats any subclass other than element or set
        /// assignments as a default assignment.
        /// </summary>
        public T Value { get; set; }
    }

    /// <summary>
    /// Class representing a default assignment of a value of type <see cref="T"/> (assigned values may be null).
    /// </summary>
    /// <typeparam name="T">Type to be assigned.</typeparam>
    public class DefaultAssignment<T> : Assignment<T>
    {
    }
}
