namespace GALDALOR.Commons.ModelCore
{
    using System.Collections;
    using System.ComponentModel;

    /// <summary>
    /// Defines a list that is capable of undo and redo operations.
    /// </summary>
    public interface IUndoableList : IList
    {
        /// <summary>
        /// Inserts an item to the <see cref="T:System.Collections.IList" /> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert into the <see cref="T:System.Collections.IList" />.</param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// 	<paramref name="index" /> is not a valid index in the <see cref="T:System.Collections.IList" />.</exception>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.IList" /> is read-only.-or- The <see cref="T:System.Collections.IList" /> has a fixed size.</exception>
        void InsertItem(int index, object item);

        /// <summary>
        /// Removes an item at the <see cref="T:System.Collections.IList" /> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to be removed.</param>
        void RemoveItem(int index);

        /// <summary>
        /// Replace the <see cref="T:System.Collections.IList" /> item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be replaced.</param>
        /// <param name="item">The new item that replaces the old one.</param>
        /// <remarks>This method introduced since, the new <see cref="BindingList{T}"/> class,
        /// performs a "notify value changed" event when the items are replaced.
        /// This automatically triggers the similar functionality, "UpdateRequested" from a certain view
        /// if that object is attached to a view. This introduces in a disaster, if the object that was replaced
        /// is used to resolve the references. Note that the reference is implemented based on "id" of the object
        /// but in the course of creation, if the reference resolution comes before the creation of the object "id",
        /// there will be a null exception. Therefore, we need to suppress the "PropertyChanged" event emitted by the
        /// underlying ListViewModel to cater this separately.</remarks>
        void SetItem(int index, object item);

        /// <summary>
        /// This method moves an Item from an oldIndex to the new index.
        /// </summary>
        /// <param name="oldIndex">The zero-based index of the item to be moved.</param>
        /// <param name="newIndex">The zero-based index of the new location.</param>
        void MoveItem(int oldIndex, int newIndex);

        /// <summary>
        /// Removes all items from the <see cref="T:System.Collections.IList" />.
        /// </summary>
        void ClearItems();
    }
}
