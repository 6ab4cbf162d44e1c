namespace GALDALOR.Commons.ModelCore
{
    using System.Collections;

    /// <summary>
    /// Extends IList by adding bulk operations
    /// </summary>
    public interface IBulkEditableList : IList
    {
        /// <summary>
        /// Adds the elements from a collection to the end of the list.
        /// </summary>
        /// <remarks>
        /// The memory allocated ahead of time is equal to double of the current capacity when needed.
        /// </remarks>
        void AddRange(IEnumerable newElements);

        /// <summary>
        /// Inserts the elements of a collection into the list at a specified index.
        /// </summary>
        /// <remarks>
        /// The memory allocated ahead of time is equal to double of the current capacity when needed.
        /// </remarks>
        void InsertRange(int index, IEnumerable newElements);

        /// <summary>
        /// Removes a range of elements from the <see cref="BindingList{T}"/>.
        /// </summary>
        /// <remarks>
        /// This is not the most efficient because the underlying collection does not have this facility.
        /// </remarks>
        void RemoveRange(IEnumerable elements);
    }
}
