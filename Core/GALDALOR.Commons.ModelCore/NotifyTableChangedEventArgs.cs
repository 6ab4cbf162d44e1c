// Used by ObservableTable, the table undo action and the script builders.
using System.ComponentModel;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>A change of a table property: rows or columns added/removed, or one element replaced.</summary>
    public class NotifyTableChangedEventArgs : PropertyChangedEventArgs
    {
        public NotifyTableChangedEventArgs(string propertyName, NotifyTableChangedAction action, object newItem, object oldItem, int rowIndex, int columnIndex, PropertyChangedFlags flags = PropertyChangedFlags.None)
            : base(propertyName)
        {
            Action = action;
            NewItem = newItem;
            OldItem = oldItem;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
            Flags = flags;
        }

        public NotifyTableChangedAction Action { get; }

        /// <summary>What was added or set: the rows, the column or the element values.</summary>
        public object NewItem { get; }

        /// <summary>What was removed or replaced.</summary>
        public object OldItem { get; }

        public int RowIndex { get; }

        public int ColumnIndex { get; }

        public PropertyChangedFlags Flags { get; }
    }
}
