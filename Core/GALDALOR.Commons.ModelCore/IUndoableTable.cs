namespace GALDALOR.Commons.ModelCore
{
    using System.Collections;

    /// <summary>
    /// Defines a table that is capable of undo and redo operations.
    /// </summary>
    public interface IUndoableTable
    {
        /// <summary>
        /// Clears the table.
        /// </summary>
        void ClearTable();


        /// <summary>
        /// Inserts a new column.
        /// </summary>
        /// <param name="index">The index of the new column.</param>
        /// <param name="column">The new column to be inserted.</param>
        void InsertColumn(int index, IEnumerable column);


        /// <summary>
        /// Inserts a new row.
        /// </summary>
        /// <param name="index">The index of the new row</param>
        /// <param name="row">The new row to be inserted.</param>
        void InsertRow(int index, IEnumerable row);


        /// <summary>
        /// Removes a column.
        /// </summary>
        /// <param name="index">The index of the column.</param>
        void RemoveColumn(int index);


        /// <summary>
        /// Removs a row.
        /// </summary>
        /// <param name="index">The index of the row.</param>
        void RemoveRow(int index);


        /// <summary>
        /// Replaces an element of the table.
        /// </summary>
        /// <param name="rowIndex">The row index</param>
        /// <param name="columnIndex">The column index</param>
        /// <param name="item">The element to be inserted</param>
        void SetItem(int rowIndex, int columnIndex, object item);
    }
}
