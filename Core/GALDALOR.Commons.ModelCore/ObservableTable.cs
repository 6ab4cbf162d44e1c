/*
 * Keeps a rectangular grid of T as a list of observable rows and reports each structural change in
 * two ways. A coarse Reset goes out on CollectionChanged, and a detailed
 * NotifyTableChangedEventArgs goes out on TableChanged. Row changes go through OnRowsChanged and
 * column changes through InsertColumnAt/RemoveColumnAt. Element replacements arrive through
 * OnElementChanged, which is subscribed on every row the table creates or adopts. Each path first
 * calls Validate on the parent, then NotifyUndo, then raises TableChanged. NotifyUndo records a
 * TableChangedUndoRedoAction, with a script statement when the parent is scriptable. The width
 * lives in a cached field that the ColumnCount getter refreshes from the first row whenever any
 * rows exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using OBBEBEX.Sigma.ModelCore;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Represents an NxM table of objects.
    /// </summary>
    public partial class ObservableTable<T> : INotifyCollectionChanged, IList<ObservableCollection<T>>, IList,
        IRelationalContainer, IUndoableTable where T : new()
    {
        #region Fields

        /// <summary>
        /// Replaced wholesale by Clear, so anything holding the old instance no longer sees the
        /// table's rows.
        /// </summary>
        private ObservableCollection<ObservableCollection<T>> rowsList;

        /// <summary>
        /// Cached width; it is the only source of the width when there are no rows, so a table
        /// cleared to zero rows still remembers its last width for the rows added afterwards.
        /// </summary>
        private int columnCount;

        private readonly IRelationalObject parent;

        private readonly string propertyName;
        
        /// <summary>
        /// Every TableChanged event raised by this class carries AffectsResults and no other flag.
        /// </summary>
        private const PropertyChangedFlags PropertyChangedFlags = ModelCore.PropertyChangedFlags.AffectsResults;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Builds rowNumber rows of columnNumber default-constructed elements; for example (2, 3)
        /// yields 2 rows of 3 new T each, all subscribed to OnElementChanged.
        /// </summary>
        public ObservableTable(int rowNumber, int columnNumber, IRelationalObject parent, string propertyName)
        {
            if (columnNumber < 0)
            {
                throw new ArgumentException("columnNumber should not be negative.", "columnNumber");
            }

            if (rowNumber < 0)
            {
                throw new ArgumentException("rowNumber should not be negative.", "rowNumber");
            }

            // Must be set before the loop because CreateRow reads ColumnCount to size each row.
            ColumnCount = columnNumber;
            this.rowsList = new ObservableCollection<ObservableCollection<T>>();

            for (var i = 0; i < rowNumber; i++)
            {
                this.rowsList.Add(this.CreateRow());
            }

            this.parent = parent;
            this.propertyName = propertyName;
            // IsReadOnly is a get-only auto-property, so it can only be assigned here and stays
            // false.
            this.IsReadOnly = false;
        }

        #endregion

        #region Public Events

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event EventHandler<NotifyTableChangedEventArgs> TableChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Reading this property also writes the cached field, so later code that touches the field
        /// directly works from the up-to-date width.
        /// </summary>
        public int ColumnCount
        {
            get
            {
                if (this.rowsList.Count > 0)
                {
                    this.columnCount = this.rowsList[0].Count;
                }

                return this.columnCount;
            }

            private set
            {
                this.columnCount = value;
            }
        }

        public bool IsFixedSize
        {
            get
            {
                return ((IList)this.rowsList).IsFixedSize;
            }
        }

        public bool IsReadOnly { get; }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public int RowCount
        {
            get { return this.rowsList.Count; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)this.rowsList).SyncRoot; }
        }

        #endregion

        #region Explicit Interface Properties

        int ICollection.Count
        {
            get
            {
                return this.RowCount;
            }
        }

        int ICollection<ObservableCollection<T>>.Count
        {
            get
            {
                return this.RowCount;
            }
        }

        /// <summary>
        /// Out-of-range indices return a fresh, detached empty row instead of throwing; writes into
        /// that row reach neither the table nor its events.
        /// </summary>
        public ObservableCollection<T> this[int index]
        {
            get
            {
                if (index < 0 || index >= this.rowsList.Count)
                {
                    return new ObservableCollection<T>();
                }

                return this.rowsList[index];
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Adopts an existing row as-is: its width is not checked and neither CollectionChanged nor
        /// TableChanged is raised. Unsubscribing first keeps a row that is added twice from getting
        /// a second OnElementChanged handler.
        /// </summary>
        public void Add(ObservableCollection<T> row)
        {
            if (row != null)
            {
                row.CollectionChanged -= this.OnElementChanged;
                row.CollectionChanged += this.OnElementChanged;
                this.rowsList.Add(row);
            }
        }

        public void AddColumn()
        {
            this.InsertColumnAt(this.ColumnCount);
        }

        /// <summary>
        /// Each InsertRowAt call raises its own TableChanged event and undo entry, while
        /// CollectionChanged fires only once, with Reset, after the whole batch.
        /// </summary>
        public void AddRows(int rowCount)
        {
            if (rowCount <= 0)
            {
                return;
            }

            for (var i = 0; i < rowCount; i++)
            {
                this.InsertRowAt(this.RowCount);
            }

            this.NotifyCollectionChanged();
        }

        public void AddRow()
        {
            this.InsertRowAt(this.RowCount);
            this.NotifyCollectionChanged();
        }

        /// <summary>
        /// Handlers come off the old rows before the list is swapped, so later edits to those rows
        /// no longer reach this table. The old list goes out as the old items of the Reset event,
        /// and the undo action can restore them from it. The cached width is left as it was.
        /// </summary>
        public void Clear()
        {
            var clearedTable = this.rowsList;
            foreach (var row in clearedTable)
            {
                row.CollectionChanged -= this.OnElementChanged;
            }

            this.rowsList = new ObservableCollection<ObservableCollection<T>>();
            this.NotifyCollectionChanged();
            this.OnRowsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), clearedTable);
        }

        public bool Contains(object value)
        {
            return ((IList)this.rowsList).Contains(value);
        }

        public void CopyTo(ObservableCollection<T>[] array, int arrayIndex)
        {
            this.rowsList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Writes rows one by one starting at index; the caller's array must have room for RowCount
        /// slots from there.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            for (var i = 0; i < this.rowsList.Count; i++)
            {
                array.SetValue(this.rowsList[i], index + i);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable)this.rowsList).GetEnumerator();
        }

        public IRelationalObject GetParent()
        {
            return this.parent;
        }

        public string GetPropertyName()
        {
            return this.propertyName;
        }

        public int IndexOf(object value)
        {
            return ((IList)this.rowsList).IndexOf(value);
        }

        public int IndexOf(ObservableCollection<T> row)
        {
            return this.rowsList.IndexOf(row);
        }

        /// <summary>
        /// index may equal ColumnCount to append; for a 3-row, 2-column table, InsertColumnAt(2)
        /// adds one new T at position 2 of each of the 3 rows and the width becomes 3, while
        /// InsertColumnAt(3) throws.
        /// </summary>
        public void InsertColumnAt(int index)
        {
            if (index > this.ColumnCount || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            // Validation runs before the grid is changed, so the parent validates the table in its
            // old shape.
            this.Validate();
            // The new elements are collected in row order so the event and undo entry carry the
            // exact instances that were inserted.
            var elements = new List<T>();
            if (this.RowCount > 0)
            {
                foreach (var row in this.rowsList)
                {
                    var element = new T();
                    elements.Add(element);
                    row.Insert(index, element);
                }
            }

            // The cached field still holds the old width here (the getter above synced it), so the
            // field itself is incremented.
            this.columnCount++;
            // Row index -1 marks a whole-column change; the inserted elements go in as the new
            // items, wrapped as a single inner list.
            var eventArgs = new NotifyTableChangedEventArgs(
                this.GetPropertyName(),
                NotifyTableChangedAction.AddColumn,
                new List<List<T>> { elements },
                null,
                -1,
                index,
                PropertyChangedFlags);
            // The two lambdas travel as expression trees so the script builder can render the
            // column operation and the undo action can replay it.
            this.NotifyUndo(eventArgs, x => this.InsertColumnAt(x), x => this.RemoveColumnAt(x));
            this.NotifyTableChange(eventArgs);
        }

        public void InsertRowAt(int index)
        {
            if (index > this.RowCount || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            var row = this.CreateRow();
            this.rowsList.Insert(index, row);
            this.OnRowsChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add,
                    new ObservableCollection<ObservableCollection<T>> { row },
                    index));
        }

        /// <summary>
        /// Unlike insertion, an out-of-range index returns quietly, with no event or undo entry.
        /// </summary>
        public void RemoveColumnAt(int index)
        {
            if (index >= this.ColumnCount || index < 0)
            {
                return;
            }

            this.Validate();
            var elements = new List<T>();
            if (this.RowCount > 0)
            {
                foreach (var row in this.rowsList)
                {
                    // Each element is captured before it is removed so the undo action can put the
                    // same instances back.
                    elements.Add(row[index]);
                    row.RemoveAt(index);
                }
            }

            this.columnCount--;
            var eventArgs = new NotifyTableChangedEventArgs(
                this.GetPropertyName(),
                NotifyTableChangedAction.RemoveColumn,
                null,
                new List<List<T>> { elements },
                -1,
                index,
                PropertyChangedFlags);
            this.NotifyUndo(eventArgs, x => this.InsertColumnAt(x), x => this.RemoveColumnAt(x));
            this.NotifyTableChange(eventArgs);
        }

        /// <summary>
        /// Removes from the end, one row at a time; with 5 rows, RemoveRows(2) removes index 4 and
        /// then index 3. A count larger than RowCount removes nothing at all.
        /// </summary>
        public void RemoveRows(int rowCount)
        {
            if (rowCount <= 0 || rowCount > this.RowCount)
            {
                return;
            }

            for (var i = 0; i < rowCount; i++)
            {
                this.RemoveRowByIndex(this.RowCount - 1);
            }

            this.NotifyCollectionChanged();
        }

        public void RemoveRowAt(int index)
        {
            this.RemoveRowByIndex(index);
            this.NotifyCollectionChanged();
        }

        #endregion

        #region Explicit Interface Methods

        IEnumerator<ObservableCollection<T>> IEnumerable<ObservableCollection<T>>.GetEnumerator()
        {
            return this.rowsList.GetEnumerator();
        }

        void IUndoableTable.ClearTable()
        {
            this.Clear();
        }

        /// <summary>
        /// Used by undo/redo replay; the private overload puts the given objects back in place,
        /// casting each to T, and raises no TableChanged event and records no undo entry.
        /// </summary>
        void IUndoableTable.InsertColumn(int index, IEnumerable column)
        {
            var columnList = column.Cast<object>().ToList();
            this.InsertColumnAt(index, columnList);
        }

        /// <summary>
        /// Rebuilds the row from the replayed items and subscribes it by hand, because the private
        /// InsertRowAt does not go through CreateRow. The width check and insertion there raise no
        /// TableChanged event, and only the Reset on CollectionChanged follows.
        /// </summary>
        void IUndoableTable.InsertRow(int index, IEnumerable row)
        {
            var rowCollection = new ObservableCollection<T>();
            foreach (var item in row)
            {
                rowCollection.Add((T)item);
            }

            rowCollection.CollectionChanged += this.OnElementChanged;

            this.InsertRowAt(index, rowCollection);
            this.NotifyCollectionChanged();
        }

        void IUndoableTable.RemoveColumn(int index)
        {
            this.RemoveColumnAt(index);
        }

        void IUndoableTable.RemoveRow(int index)
        {
            this.RemoveRowByIndex(index);
            this.NotifyCollectionChanged();
        }

        /// <summary>
        /// Goes through the bounds-tolerant indexer, so an invalid row index writes into a detached
        /// row and has no effect on the table.
        /// </summary>
        void IUndoableTable.SetItem(int rowIndex, int columnIndex, object item)
        {
            this[rowIndex][columnIndex] = (T)item;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only element assignments (Replace) become table events; inserts and removes inside a
        /// row, such as those made by the column operations, are ignored here because those
        /// operations raise their own events.
        /// </summary>
        protected virtual void OnElementChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Replace)
            {
                return;
            }

            this.Validate();

            // The row position is found by searching for the sending row, and the column comes
            // from the row's own change index.
            var rowIndex = this.rowsList.IndexOf((ObservableCollection<T>)sender);
            var columnIndex = e.NewStartingIndex;
            var oldItems = e.Action == NotifyCollectionChangedAction.Add ? null : e.OldItems;
            var newItems = e.NewItems;
            var eventArgs = new NotifyTableChangedEventArgs(
                this.GetPropertyName(),
                NotifyTableChangedAction.ReplaceElement,
                newItems,
                oldItems,
                rowIndex,
                columnIndex,
                PropertyChangedFlags);
            this.NotifyUndo(eventArgs);
            this.NotifyTableChange(eventArgs);
        }

        /// <summary>
        /// Out-of-range indices are ignored. The row's handler is removed before removal so a
        /// detached row no longer reports into the table.
        /// </summary>
        private void RemoveRowByIndex(int index)
        {
            if (index >= this.RowCount || index < 0)
            {
                return;
            }

            var row = this.rowsList[index];
            row.CollectionChanged -= this.OnElementChanged;
            this.rowsList.RemoveAt(index);
            this.OnRowsChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Remove,
                    new List<ObservableCollection<T>> { row },
                    index));
        }

        private void NotifyCollectionChanged()
        {
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Translates a row-level list change into a table event: Add becomes AddRow, Remove
        /// becomes RemoveRow and Reset becomes Reset, while Replace or Move throw. Reset requires
        /// the removed rows, which become the old items.
        /// </summary>
        private NotifyTableChangedEventArgs CreateNotifyTableChangedEventArgs(
            NotifyCollectionChangedEventArgs e,
            IEnumerable clearedTable)
        {
            var actionsMap = new Dictionary<NotifyCollectionChangedAction, NotifyTableChangedAction>
            {
                {NotifyCollectionChangedAction.Add, NotifyTableChangedAction.AddRow},
                {NotifyCollectionChangedAction.Remove, NotifyTableChangedAction.RemoveRow},
                {NotifyCollectionChangedAction.Reset, NotifyTableChangedAction.Reset}
            };
            NotifyTableChangedAction action;
            if (!actionsMap.TryGetValue(e.Action, out action))
            {
                throw new InvalidOperationException("Invalid NotifyCollectionChangedEventArgs for table row change.");
            }

            if (action == NotifyTableChangedAction.Reset && clearedTable == null)
            {
                throw new ArgumentException("clearedTable should not be null when action is NotifyTableChangedAction.Reset.");
            }

            // AddRow reads the new starting index; RemoveRow and Reset read the old starting
            // index. For Reset, NotifyCollectionChangedEventArgs supplies -1 there.
            var rowIndex = action == NotifyTableChangedAction.AddRow ? e.NewStartingIndex : e.OldStartingIndex;
            var eventArgs = new NotifyTableChangedEventArgs(
                this.GetPropertyName(),
                action,
                e.NewItems,
                action == NotifyTableChangedAction.Reset ? clearedTable : e.OldItems,
                rowIndex,
                -1,
                PropertyChangedFlags);

            return eventArgs;
        }

        /// <summary>
        /// Fills the row to the current ColumnCount with new T and subscribes OnElementChanged, so
        /// element replacements in it are reported.
        /// </summary>
        private ObservableCollection<T> CreateRow()
        {
            var row = new ObservableCollection<T>();
            for (var i = 0; i < this.ColumnCount; i++)
            {
                row.Add(new T());
            }

            row.CollectionChanged += this.OnElementChanged;
            return row;
        }

        /// <summary>
        /// Checks run before any change, so a column whose count differs from RowCount leaves the
        /// table untouched.
        /// </summary>
        private void InsertColumnAt(int index, IList column)
        {
            if (index > this.ColumnCount || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            if (column.Count != this.RowCount)
            {
                throw new ArgumentException("Incorrect element number in the column", "column");
            }

            for (var i = 0; i < this.RowCount; i++)
            {
                this.rowsList[i].Insert(index, (T)column[i]);
            }

            // The bounds check above read ColumnCount and so synced the field to the old width,
            // which makes this increment yield the new width.
            this.columnCount++;
        }

        private void InsertRowAt(int index, ObservableCollection<T> row)
        {
            if (index > this.RowCount || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            // Rows must match the current width exactly, so a replayed row can only go back into a
            // table of the same width.
            if (row.Count != this.ColumnCount)
            {
                throw new ArgumentException("Incorrect element number in the row.", "row");
            }

            this.rowsList.Insert(index, row);
        }


        /// <summary>
        /// Does nothing unless the parent is a ValidatableObject; in that case the whole table is
        /// passed as the value of the owning property.
        /// </summary>
        private void Validate()
        {
            var validationParent = this.GetParent() as ValidatableObject;
            if (validationParent != null)
            {
                validationParent.ValidateProperty(this.GetPropertyName(), this);
            }
        }

        /// <summary>
        /// clearedTable is only needed for Reset; for Add and Remove it can stay null.
        /// </summary>
        private void OnRowsChanged(NotifyCollectionChangedEventArgs e, IEnumerable<ObservableCollection<T>> clearedTable = null)
        {
            this.Validate();
            NotifyTableChangedEventArgs eventArgs = CreateNotifyTableChangedEventArgs(e, clearedTable);

            this.NotifyUndo(eventArgs);
            this.NotifyTableChange(eventArgs);
        }

        private void NotifyTableChange(NotifyTableChangedEventArgs eventArgs)
        {
            if (this.TableChanged != null)
            {
                this.TableChanged(this, eventArgs);
            }
        }

        /// <summary>
        /// Records one undo entry per table change. Nothing is recorded when the parent is not an
        /// IUndoableObject, when it has no undo/redo service, or while an undo or redo is running,
        /// so replayed operations do not create new entries.
        /// </summary>
        private void NotifyUndo(
            NotifyTableChangedEventArgs eventArgs,
            Expression<Action<int>> insertColumnOperation = null,
            Expression<Action<int>> removeColumnOperation = null)
        {
            // Create the Undo/Redo entry
            var parentObject = this.GetParent() as IUndoableObject;
            if (parentObject == null)
            {
                return;
            }

            var undoRedoService = parentObject.GetUndoRedoService();

            if (undoRedoService == null || undoRedoService.IsInUndoScope || undoRedoService.IsInRedoScope)
            {
                return;
            }

            var scriptableParent = this.parent as IScriptableObject;
            var journal = scriptableParent == null ? null : scriptableParent.GetJournalService();
            var variableName = string.Empty;
            Dictionary<string, object> boundVars = null;
            
            // A script statement is built only when the property is scriptable, a journal exists
            // and it is not suspended. Otherwise the entry is still added, with an empty variable
            // name and null bound variables.
            if (scriptableParent != null
                && scriptableParent.IsPropertyScriptable(this.propertyName) && journal != null && !journal.IsSuspended)
            {
                // Get scripting info
                var scriptingService = scriptableParent.GetScriptingService();
                var scriptBuilder = scriptableParent.GetScriptBuilder();
                var references = ScriptingUtilities.GetReferenceNames(new object[] {scriptableParent});
                var referencesInContext = scriptingService.RemoveReferencesInContext(references);
                if (scriptBuilder != null)
                {
                    var referenceCode = scriptBuilder.BuildReferenceStatements(referencesInContext);
                    // Reverses the mapping in CreateNotifyTableChangedEventArgs so the script
                    // builder receives the list action for row changes.
                    var actionMap = new Dictionary<NotifyTableChangedAction, NotifyCollectionChangedAction>
                        {
                            {NotifyTableChangedAction.AddRow, NotifyCollectionChangedAction.Add},
                            {NotifyTableChangedAction.RemoveRow, NotifyCollectionChangedAction.Remove},
                            {NotifyTableChangedAction.Reset, NotifyCollectionChangedAction.Reset}
                        };
                    var scriptStatement = string.Empty;
                    switch (eventArgs.Action)
                    {
                        case NotifyTableChangedAction.AddRow:
                        case NotifyTableChangedAction.RemoveRow:
                        case NotifyTableChangedAction.Reset:
                            scriptStatement = scriptBuilder.ChangeObservableTableRow(
                                this,
                                actionMap[eventArgs.Action],
                                eventArgs.RowIndex,
                                references);
                            break;
                        case NotifyTableChangedAction.AddColumn:
                            scriptStatement = scriptBuilder.ChangeObservableTableColumn(
                                this,
                                insertColumnOperation,
                                eventArgs.ColumnIndex,
                                references);
                            break;
                        case NotifyTableChangedAction.RemoveColumn:
                            scriptStatement = scriptBuilder.ChangeObservableTableColumn(
                                this,
                                removeColumnOperation,
                                eventArgs.ColumnIndex,
                                references);
                            break;
                        case NotifyTableChangedAction.ReplaceElement:
                            scriptStatement = scriptBuilder.ChangeObservableTableElement(
                                this,
                                eventArgs,
                                references);
                            break;
                    }

                    // The reference statements come first so the recorded script declares the
                    // objects it uses before the table statement acts on them.
                    variableName = referenceCode + scriptStatement;
                    boundVars = scriptingService.BindVariables(referencesInContext);
                }
            }

            undoRedoService.AddUndoRedoAction(
                new TableChangedUndoRedoAction<T>(this, eventArgs, insertColumnOperation, removeColumnOperation, variableName, boundVars));
        }

        #endregion
    }
}
