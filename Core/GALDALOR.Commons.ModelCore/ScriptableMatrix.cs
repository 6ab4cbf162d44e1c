/*
 * Holds a fixed-size rows × columns matrix in one row-major list. Its elements can be replaced but
 * never added, removed, moved or cleared. Each replacement goes through the flat indexer. That
 * indexer raises CollectionChanged, records a CollectionChangeUndoRedoAction (with a script
 * command when journaling is possible), marks the root modified, validates, and notifies the
 * parent. The matrix is written to XML as text and read back with the abstract Parse, cell by
 * cell, through the same indexer. A subclass must call Initialize after construction, because the
 * constructor only reserves capacity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using OBBEBEX.Sigma.ModelCore;

namespace GALDALOR.Commons.ModelCore
{
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Name of type just reflect semantic.")]
    public abstract class ScriptableMatrix<T> : IEnumerable<T>, IEnumerable, IMatrix, IScriptableList, IRelationalContainer, IXmlSerializable, IUndoableList, IList, ICollection, INotifyCollectionChanged
    {
        /// <summary>
        /// Cells are stored row-major: cell (i, j) sits at i * columns + j. For example, in a 2×3
        /// matrix, (1, 2) is at index 5.
        /// </summary>
        private readonly List<T> list;
        private readonly int rows;
        private readonly int columns;
        /// <summary>
        /// The parent and property name are used for undo recording, validation, change
        /// notification and the script expression. Attach can replace both.
        /// </summary>
        private IRelationalObject parent;
        private string propertyName;

        /// <summary>
        /// Turns the text of one cell into a value. ReadXml uses it through SetValue, passing the
        /// cell's row and column.
        /// </summary>
        protected abstract T Parse(string value, int i, int j, IFormatProvider formatProvider);

        protected ScriptableMatrix(IRelationalObject parent, string propertyName, int m, int n)
        {
            // Only the capacity is set here. Count stays 0 and every indexer fails until
            // Initialize fills the list.
            this.list = new List<T>(m * n);
            this.parent = parent;
            this.propertyName = propertyName;
            this.rows = m;
            this.columns = n;
        }

        public void Attach(IRelationalObject newParent, string newPropertyName)
        {
            this.parent = newParent;
            this.propertyName = newPropertyName;
        }

        protected void Initialize(T[,] defaultValues)
        {
            // Appends rows × columns values in row-major order. The list is expected to be empty,
            // and defaultValues must be at least rows × columns in size.
            for (var i = 0; i < this.rows; i++)
            {
                for (var j = 0; j < this.columns; j++)
                {
                    this.list.Add(defaultValues[i, j]);
                }
            }
        }

        public int Count
        {
            get { return this.list.Count; }
        }

        #region ICollection<T> Members

        public object SyncRoot
        {
            get { return this.list; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        #endregion ICollection<T> Members

        #region IMatrix<T> Members

        public int Rows
        {
            get { return this.rows; }
        }

        public int Columns
        {
            get { return this.columns; }
        }

        public object this[int index]
        {
            get { return this.list[index]; }
            set
            {
                // Null is rejected because every element must have a value.
                if (value == null)
                {
                    throw new InvalidOperationException("Matrix elements cannot be set to null.");
                }

                var oldValue = this.list[index];
                // Setting an equal value returns early, so no event, undo entry or modification
                // mark is produced.
                if (Equals(oldValue, value))
                {
                    return;
                }

                // The cast throws if the value is not a T.
                this.list[index] = (T)value;

                // Listeners are told about the replacement before the undo entry is recorded and
                // before the parent is notified.
                this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new[] { value }, new[] { oldValue }, index));

                var undoRedo = (this.parent as IUndoableObject)?.GetUndoRedoService();
                // No entry is recorded while the service is in an undo or redo scope.
                // IUndoableList.SetItem, which CollectionChangeUndoRedoAction uses to replay a
                // change, comes back through this same setter.
                if (undoRedo != null && !undoRedo.IsInUndoScope && !undoRedo.IsInRedoScope)
                {
                    var parentScriptableObject = this.parent as IScriptableObject;
                    var scriptingService = parentScriptableObject?.GetScriptingService();
                    var scriptBuilder = parentScriptableObject?.GetScriptBuilder();
                    var journalService = parentScriptableObject?.GetJournalService();

                    // If scripting is not available, the action is still recorded, with an empty
                    // command and no bindings.
                    string redoCommand = string.Empty;
                    Dictionary<string, object> variablesValues = null;

                    // A non-null scriptingService can only come from a non-null
                    // parentScriptableObject, because of the ?. above, so the IsPropertyScriptable
                    // call cannot see null here.
                    if (scriptingService != null && scriptBuilder != null && parentScriptableObject.IsPropertyScriptable(((IScriptableList)this).GetPropertyName()) && journalService != null && !journalService.IsSuspended)
                    {
                        var referenceNames = ScriptingUtilities.GetReferenceNames(new[] { parentScriptableObject });
                        // The parent's reference names are taken out of the scripting context.
                        // Statements that recreate them are placed in front of the change script
                        // to form the redo command.
                        var oldReferenceValues = scriptingService.RemoveReferencesInContext(referenceNames);
                        string referenceStatements = scriptBuilder.BuildReferenceStatements(oldReferenceValues);

                        var collectionChange = ((IScriptableList)this).BuildCollectionChangeScript(scriptBuilder, NotifyCollectionChangedAction.Replace, new[] { value }, new[] { oldValue }, index, index, referenceNames);

                        redoCommand = referenceStatements + collectionChange;

                        // The removed references are bound again, and what BindVariables returns
                        // is kept as the bindings the undo action restores.
                        variablesValues = scriptingService.BindVariables(oldReferenceValues);
                    }

                    // The undo action keeps value as the new item and oldValue as the old one. Its
                    // Replace branch writes oldValue back at index.
                    var undoRedoAction = new CollectionChangeUndoRedoAction(this, NotifyCollectionChangedAction.Replace, new[] { value }, new[] { oldValue }, index, index, redoCommand, variablesValues);

                    undoRedo.AddUndoRedoAction(undoRedoAction);
                }

                // These steps run even during undo or redo, so a replayed change still marks the
                // model modified, validates the property and raises PropertyChanged with
                // AffectsResults.
                this.parent?.SetRootModified();

                (this.parent as ValidatableObject)?.ValidateProperty(this.propertyName);

                (this.parent as Observable)?.RaisePropertyChanged(new PropertyChangedEventArgsEx(this.propertyName, this, this, PropertyChangedFlags.AffectsResults));
            }
        }

        /// <summary>
        /// Access through the IMatrix interface goes through the virtual GetMatrixValue and
        /// SetMatrixValue, so a subclass can change it. The typed indexer below bypasses them.
        /// </summary>
        object IMatrix.this[int i, int j]
        {
            get { return this.GetMatrixValue(i, j); }
            set { this.SetMatrixValue(i, j, value); }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Flagged by Microsoft Code Analysis but actually required")]
        public T this[int i, int j]
        {
            get { return this.list[i * this.columns + j]; }
            set
            {
                if (value == null)
                {
                    throw new InvalidOperationException("Cannot reset element.");
                }

                // The new value must have exactly the same runtime type as the current element, so
                // even a subclass of the current type is rejected. The current element must not be
                // null.
                if (this.list[i * this.columns + j].GetType() != value.GetType())
                {
                    throw new InvalidOperationException("Cannot change type of element.");
                }

                // This converts (i, j) to the flat index and uses the object indexer, which does
                // the notification and undo work.
                this[i * this.columns + j] = value;
            }
        }
        #endregion IMatrix<T> Members

        #region INotifyCollectionChanged

#pragma warning disable 67

        public event NotifyCollectionChangedEventHandler CollectionChanged;

#pragma warning restore 67

        #endregion INotifyCollectionChanged

        /// <summary>
        /// Columns are joined with the numeric list separator and rows with ';'. For example, a 2×2
        /// matrix holding 1, 2, 3, 4 formatted with the invariant culture gives "1,2;3,4". Every
        /// element must implement IFormattable.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            var numericSeparator = GetNumericListSeparator(formatProvider);
            var builder = new StringBuilder();
            for (var i = 0; i < this.Rows; i++)
            {
                for (var j = 0; j < this.Columns; j++)
                {
                    builder.Append(((IFormattable)this[i, j]).ToString(format, formatProvider));
                    if (j < this.Columns - 1)
                    {
                        builder.Append(numericSeparator);
                    }
                }

                if (i < this.Rows - 1)
                {
                    builder.Append(";");
                }
            }

            return builder.ToString().Trim();
        }

        protected virtual object GetMatrixValue(int i, int j)
        {
            return this[i, j];
        }

        protected virtual void SetMatrixValue(int i, int j, object value)
        {
            this[i, j] = (T)value;
        }

        #region IScriptableList Members

        string IScriptableList.BuildCollectionChangeScript(IScriptBuilder scriptBuilder, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables)
        {
            var scriptableParent = ((IRelationalContainer)this).GetParent() as IScriptableObject;

            int index = newStartingIndex;
            // The flat index is split back into row and column. For example, index 5 with 3
            // columns gives i = 1 and j = 2, which yields the expression "Prop[1,2]" for a
            // property named Prop.
            int i = index / this.columns;
            int j = index % this.columns;
            var propertyExpression = string.Format(CultureInfo.InvariantCulture, "{0}[{1},{2}]", this.propertyName, i, j);
            // Only newStartingIndex and the first new item are used, which fits the single-cell
            // Replace that the indexer records. The variables argument receives the reference
            // names gathered by the indexer.
            return scriptBuilder.ChangeProperty(scriptableParent, propertyExpression, newItems[0], variables);
        }

        #endregion IScriptableList Members

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // The whole element content is read as one string and parsed with the invariant
            // culture, the same culture WriteXml uses.
            var content = reader.ReadElementContentAsString();
            this.SetValue(content, CultureInfo.InvariantCulture);
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Each element is written with the "R" round-trip format under the invariant culture,
            // using the layout that ToString produces.
            writer.WriteString(this.ToString("R", CultureInfo.InvariantCulture));
        }

        #endregion IXmlSerializable Members

        /// <summary>
        /// Uses ',' unless the culture's decimal separator starts with ','. In that case it uses
        /// ';'. For example, a culture whose decimal separator is ',' gets ';'.
        /// NumberFormatInfo.GetInstance falls back to the current culture when the provider is
        /// null.
        /// </summary>
        internal static char GetNumericListSeparator(IFormatProvider provider)
        {
            var numericSeparator = ',';
            var formatInfo = NumberFormatInfo.GetInstance(provider);
            if (formatInfo.NumberDecimalSeparator.Length > 0 && numericSeparator == formatInfo.NumberDecimalSeparator[0])
            {
                numericSeparator = ';';
            }

            return numericSeparator;
        }

        #region IRelationalContainer Members

        IRelationalObject IRelationalContainer.GetParent()
        {
            return this.parent;
        }

        string IRelationalContainer.GetPropertyName()
        {
            return this.propertyName;
        }

        #endregion IRelationalContainer Members

        #region IList Members

        int IList.Add(object value)
        {
            throw new InvalidOperationException("Items cannot be added to the matrix.");
        }

        bool IList.Contains(object value)
        {
            // A value that is not a T is reported as absent instead of throwing.
            return value is T item && this.list.Contains(item);
        }

        public void Clear()
        {
            throw new InvalidOperationException("The matrix cannot be cleared.");
        }

        int IList.IndexOf(object value)
        {
            // Unlike Contains, this casts directly, so a value of another type throws.
            return this.list.IndexOf((T)value);
        }

        void IList.Insert(int index, object value)
        {
            throw new InvalidOperationException("Items cannot be inserted in the matrix.");
        }

        public bool IsFixedSize
        {
            get { return true; }
        }

        /// <summary>
        /// The size is fixed, but elements can still be replaced through the indexers.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        void IList.Remove(object value)
        {
            throw new InvalidOperationException("Items cannot be removed from the matrix.");
        }

        void IList.RemoveAt(int index)
        {
            throw new InvalidOperationException("Items cannot be removed from the matrix.");
        }

        #endregion IList Members

        #region IEnumerable<T> Members

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        #endregion IEnumerable<T> Members

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        #endregion IEnumerable Members

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index)
        {
            // Elements are copied in row-major order, starting at the given index in the target
            // array.
            for (var i = 0; i < this.list.Count; i++)
            {
                array.SetValue(this.list[i], index + i);
            }
        }

        #endregion ICollection Members

        #region IUndoableList Members

        void IUndoableList.InsertItem(int index, object item)
        {
            throw new InvalidOperationException("Items cannot be inserted in the matrix.");
        }

        void IUndoableList.RemoveItem(int index)
        {
            throw new InvalidOperationException("Items cannot be removed from the matrix.");
        }

        void IUndoableList.SetItem(int index, object item)
        {
            // Undo and redo replays come through here. They use the full object-indexer path,
            // including CollectionChanged and parent notification.
            this[index] = item;
        }

        void IUndoableList.MoveItem(int oldIndex, int newIndex)
        {
            throw new InvalidOperationException("Items cannot be moved.");
        }

        void IUndoableList.ClearItems()
        {
            throw new InvalidOperationException("The matrix cannot be cleared.");
        }

        #endregion IUndoableList Members

        private void SetValue(string content, IFormatProvider formatProvider)
        {
            // Rows are split on ';' and cells on the culture's list separator. Each parsed cell
            // goes through this[i, j], so it is type-checked, raises change events and may be
            // recorded for undo. The text must not hold more rows or columns than the matrix;
            // cells it leaves out keep their values.
            var separator = GetNumericListSeparator(formatProvider);
            var linesContent = content.Split(';');
            for (var i = 0; i < linesContent.Length; i++)
            {
                var columnValues = linesContent[i].Split(separator);
                for (int j = 0; j < columnValues.Length; j++)
                {
                    this[i, j] = this.Parse(columnValues[j], i, j, formatProvider);
                }
            }
        }
    }
}
