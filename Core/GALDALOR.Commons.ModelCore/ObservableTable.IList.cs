// The list members of ObservableTable<T> that ObservableTable.cs does not hold, for the interfaces it
// declares, each going through the table's own row methods.
using System.Collections.ObjectModel;

namespace GALDALOR.Commons.ModelCore
{
    public partial class ObservableTable<T>
    {
        /// <summary>
        /// Reading a row goes through the table's own indexer; writing always throws, so through
        /// IList a row changes only by insert, remove or its cells.
        /// </summary>
        object IList.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException("Rows of a table are not replaced; change their cells.");
        }

        ObservableCollection<T> IList<ObservableCollection<T>>.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException("Rows of a table are not replaced; change their cells.");
        }

        /// <summary>
        /// The result is the last index after the add: a table of 3 rows gets its fourth row back
        /// as index 3.
        /// </summary>
        int IList.Add(object value)
        {
            Add((ObservableCollection<T>)value);
            return RowCount - 1;
        }

        /// <summary>
        /// A value that is not IEnumerable makes the cast throw InvalidCastException before
        /// InsertRow runs; both Insert forms go through the undoable InsertRow.
        /// </summary>
        void IList.Insert(int index, object value) => ((IUndoableTable)this).InsertRow(index, (IEnumerable)value);

        void IList<ObservableCollection<T>>.Insert(int index, ObservableCollection<T> row) => ((IUndoableTable)this).InsertRow(index, row);

        /// <summary>
        /// A row not in the table (IndexOf below 0) is ignored here, while the generic Remove below
        /// reports the same case as false.
        /// </summary>
        void IList.Remove(object value)
        {
            var index = IndexOf(value);
            if (index >= 0)
            {
                RemoveRowAt(index);
            }
        }

        bool ICollection<ObservableCollection<T>>.Remove(ObservableCollection<T> row)
        {
            var index = IndexOf(row);
            if (index < 0)
            {
                return false;
            }

            RemoveRowAt(index);
            return true;
        }

        void IList.RemoveAt(int index) => RemoveRowAt(index);

        void IList<ObservableCollection<T>>.RemoveAt(int index) => RemoveRowAt(index);

        bool ICollection<ObservableCollection<T>>.Contains(ObservableCollection<T> row) => Contains(row);
    }
}
