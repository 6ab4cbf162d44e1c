namespace MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping
{
    /// <summary>
    /// Application of element sets and assignments of arbitrary objects of generic type T to elements.
    /// </summary>
    /// <typeparam name="T">Type to be assigned.</typeparam>
    public interface IElementMapper<T>
    {
        /// <summary>
        /// Find the assigned value for a specific element id.
        /// </summary>
        /// <param name="internalElementId">Element id.</param>
        /// <returns>Value assigned to the element id given.</returns>
        T FindAssignedObjectForElement(int internalElementId);

        /// <summary>
        /// Get the default object assignment, if any.
        /// </summary>
        /// <returns>Default assignment.</returns>
        T GetDefaultObject();
    }
}
