using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping
{
    /// <summary>
    /// Class representing an assignment of a value of type <see cref="T"/> (assigned values may be null), to a specified element.
    /// </summary>
    /// <typeparam name="T">Type to be assigned.</typeparam>
    public class ElementAssignment<T> : Assignment<T>
    {
        /// <summary>
        /// The mapper may use this id directly, or first translate it through an external to
        /// internal map.
        /// </summary>
        public int ElementId { get; set; }
    }
}
