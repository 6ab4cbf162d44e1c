/*
 * Reverses one recorded change to an IUndoableTable and returns the opposite change as a new
 * action, which can serve as the redo entry. Do switches on the action in the stored
 * NotifyTableChangedEventArgs: Reset reinserts the old rows from row 0, AddRow removes the added
 * rows, RemoveRow and RemoveColumn reinsert copies of the removed rows or columns, AddColumn
 * removes one column, and ReplaceElement writes the old cell value back. Each returned action
 * keeps the property name, flags and command and takes the rebound variable bindings. The column
 * operation expressions are carried unchanged into the actions returned by the two column cases.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;


namespace GALDALOR.Commons.ModelCore
{
    public class TableChangedUndoRedoAction<T> : UndoRedoActionBase where T : new()
    {
        public TableChangedUndoRedoAction(IUndoableTable target, NotifyTableChangedEventArgs tableChangedEventArgs, Expression<Action<int>> insertColumnOperation, Expression<Action<int>> removeColumnOperation, string command, Dictionary<string, object> oldVariableBindings)
            : base(command, oldVariableBindings)
        {
            InsertColumnOperation = insertColumnOperation;
            RemoveColumnOperation = removeColumnOperation;
            TableChangedEventArgs = tableChangedEventArgs;
            Target = target;
        }

        /// <summary>
        /// Gets the table changed event arguments.
        /// </summary>
        /// <value>
        /// The table changed event arguments.
        /// </value>
        public NotifyTableChangedEventArgs TableChangedEventArgs { get; private set; }

        /// <summary>
        /// Gets the insert column operation.
        /// </summary>
        public Expression<Action<int>> InsertColumnOperation { get; private set; }

        /// <summary>
        /// Gets the remove column operation.
        /// </summary>
        public Expression<Action<int>> RemoveColumnOperation { get; private set; }

        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        /// <value>
        /// The target.
        /// </value>
        public IUndoableTable Target { get; set; }

        /// <summary>
        /// Performs the undo action.
        /// </summary>
        /// <returns>
        /// The redo action.
        /// </returns>
        public override UndoRedoActionBase Do(IScriptingService scriptingService)
        {
            // The rebound bindings become the old variable bindings of the returned action.
            var variableBindings = scriptingService.BindVariables(this.OldVariableBindings);

            switch (this.TableChangedEventArgs.Action)
            {
                case NotifyTableChangedAction.Reset:
                    int rowIndex = 0;
                    // OldItem is read as a list of rows, each itself an IList; if it is not a
                    // list, nothing is reinserted.
                    var items = this.TableChangedEventArgs.OldItem as System.Collections.IList;
                    if (items != null)
                    {
                        foreach (var o in items)
                        {
                            this.Target.InsertRow(rowIndex++, (System.Collections.IList)o);
                        }
                    }

                    // The redo event is an AddRow of the same rows at row 0, with -1 as its column
                    // index.
                    NotifyTableChangedEventArgs e = new NotifyTableChangedEventArgs(this.TableChangedEventArgs.PropertyName, NotifyTableChangedAction.AddRow, this.TableChangedEventArgs.OldItem, null, 0, -1, this.TableChangedEventArgs.Flags);

                    return new TableChangedUndoRedoAction<T>(this.Target, e, null, null, this.Command, variableBindings);

                case NotifyTableChangedAction.AddRow:
                    // One row is removed at RowIndex for each row in NewItem, or a single row when
                    // NewItem is not a list.
                    var addedRows = this.TableChangedEventArgs.NewItem as System.Collections.IList;
                    int removeCount = addedRows != null ? addedRows.Count : 1;
                    for (int i = 0; i < removeCount; i++)
                    {
                        // Removing repeatedly at the same RowIndex works because each removal
                        // shifts the following rows up; e.g. three rows added at 2 are removed by
                        // three calls at 2.
                        this.Target.RemoveRow(this.TableChangedEventArgs.RowIndex);
                    }

                    // The added rows become the redo's old item, so redoing reinserts them at
                    // RowIndex.
                    NotifyTableChangedEventArgs redoEventArgs = new NotifyTableChangedEventArgs(this.TableChangedEventArgs.PropertyName, NotifyTableChangedAction.RemoveRow, null, this.TableChangedEventArgs.NewItem, this.TableChangedEventArgs.RowIndex, -1, this.TableChangedEventArgs.Flags);

                    return new TableChangedUndoRedoAction<T>(this.Target, redoEventArgs, null, null, this.Command, variableBindings);

                case NotifyTableChangedAction.RemoveRow:
                    {
                        int index = this.TableChangedEventArgs.RowIndex;
                        // OldItem must be a list of row lists; each row is copied into a new
                        // ObservableCollection<object>, and the rows go in at consecutive indexes
                        // from RowIndex.
                        foreach (System.Collections.IList addedRow in (System.Collections.IList)this.TableChangedEventArgs.OldItem)
                        {
                            var rowItems = new ObservableCollection<object>();
                            foreach (var rowItem in addedRow)
                            {
                                rowItems.Add(rowItem);
                            }

                            this.Target.InsertRow(index++, rowItems);
                        }

                        // The redo AddRow records the first index and, as its new item, all the
                        // rows reinserted above.
                        NotifyTableChangedEventArgs addEventArgs = new NotifyTableChangedEventArgs(this.TableChangedEventArgs.PropertyName, NotifyTableChangedAction.AddRow, this.TableChangedEventArgs.OldItem, null, this.TableChangedEventArgs.RowIndex, -1, this.TableChangedEventArgs.Flags);

                        return new TableChangedUndoRedoAction<T>(this.Target, addEventArgs, null, null, this.Command, variableBindings);
                    }

                case NotifyTableChangedAction.AddColumn:
                    // Exactly one column is removed at ColumnIndex, whatever NewItem holds.
                    this.Target.RemoveColumn(this.TableChangedEventArgs.ColumnIndex);

                    // NewItem becomes the redo's old item, and the RemoveColumn case casts it to a
                    // list of column lists, so NewItem must have that shape for the redo to run.
                    NotifyTableChangedEventArgs redoTableChangedEventArgs = new NotifyTableChangedEventArgs(this.TableChangedEventArgs.PropertyName, NotifyTableChangedAction.RemoveColumn, null, this.TableChangedEventArgs.NewItem, -1, this.TableChangedEventArgs.ColumnIndex, this.TableChangedEventArgs.Flags);

                    return new TableChangedUndoRedoAction<T>(this.Target, redoTableChangedEventArgs, this.InsertColumnOperation, this.RemoveColumnOperation, this.Command, variableBindings);
                case NotifyTableChangedAction.RemoveColumn:
                    {
                        int index = this.TableChangedEventArgs.ColumnIndex;
                        // Columns are restored like rows: each is copied into a new collection and
                        // inserted at consecutive indexes from ColumnIndex.
                        foreach (System.Collections.IList columnItems in (System.Collections.IList)this.TableChangedEventArgs.OldItem)
                        {
                            var cols = new ObservableCollection<object>();
                            foreach (var colItem in columnItems)
                            {
                                cols.Add(colItem);
                            }

                            this.Target.InsertColumn(index++, cols);
                        }

                        NotifyTableChangedEventArgs addTableChangedEventArgs = new NotifyTableChangedEventArgs(this.TableChangedEventArgs.PropertyName, NotifyTableChangedAction.AddColumn, this.TableChangedEventArgs.OldItem, null, -1, this.TableChangedEventArgs.ColumnIndex, this.TableChangedEventArgs.Flags);

                        return new TableChangedUndoRedoAction<T>(this.Target, addTableChangedEventArgs, this.InsertColumnOperation, this.RemoveColumnOperation, this.Command, variableBindings);
                    }

                case NotifyTableChangedAction.ReplaceElement:
                    // OldItem must be a list whose first element is the previous cell value.
                    this.Target.SetItem(this.TableChangedEventArgs.RowIndex, this.TableChangedEventArgs.ColumnIndex, ((System.Collections.IList)this.TableChangedEventArgs.OldItem)[0]);
                    // The returned event swaps the old and new values of this one, so the
                    // replacing cell value is written back when it runs.
                    NotifyTableChangedEventArgs replaceTableChangedEventArgs = new NotifyTableChangedEventArgs(this.TableChangedEventArgs.PropertyName, NotifyTableChangedAction.ReplaceElement, this.TableChangedEventArgs.OldItem, this.TableChangedEventArgs.NewItem, this.TableChangedEventArgs.RowIndex, this.TableChangedEventArgs.ColumnIndex, this.TableChangedEventArgs.Flags);
                    return new TableChangedUndoRedoAction<T>(this.Target, replaceTableChangedEventArgs, null, null, this.Command, variableBindings);

                default:
                    // Any other action value has no inverse here.
                    throw new InvalidOperationException();
            }
        }
    }
}
