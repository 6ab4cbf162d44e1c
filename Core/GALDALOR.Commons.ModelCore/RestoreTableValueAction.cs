/*
 * Undoes a single cell edit in an ObservableTable by writing the saved value back at its row and
 * column, then returns an action that holds the value it overwrote, so undo and redo alternate
 * between the two values. It carries no command or variable bindings.
 */
namespace GALDALOR.Commons.ModelCore
{
    public class RestoreTableValueAction<T> : UndoRedoActionBase where T : new()
    {
        private readonly int row;
        private readonly int column;
        private readonly T previousValue;
        private readonly ObservableTable<T> table;

        public RestoreTableValueAction(int row, int column, T previousValue, ObservableTable<T> table)
            : base(string.Empty, null)
        {
            this.row = row;
            this.column = column;
            this.previousValue = previousValue;
            this.table = table;
        }

        public override UndoRedoActionBase Do(IScriptingService scriptingService)
        {
            // The current value is read before the write so the returned action can restore it.
            T oldValue = this.table[this.row][this.column];
            this.table[this.row][this.column] = this.previousValue;

            return new RestoreTableValueAction<T>(this.row, this.column, oldValue, this.table);
        }
    }
}
