using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping
{
    /// <summary>
    /// Class representing an assignment of a value of type <see cref="T"/> (assigned values may be null), to a specified element set.
    /// </summary>
    /// <typeparam name="T">Type to be assigned.</typeparam>
    public class ElementSetAssignment<T> : Assignment<T>
    {
        public string ElementSet { get; set; }
    }
}
