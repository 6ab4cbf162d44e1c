/*
 * An observable collection that records its own changes for undo when its parent supplies an undo
 * service. After each change notification, GetCollectionChangeUndoRedoAction builds a
 * CollectionChangeUndoRedoAction, with a script command from the parent when the list property is
 * scriptable and journaling is active, and hands it to the service; the parent is then marked
 * modified. Moves are also wrapped in an undo transaction with a Move script command, so the
 * remove and insert they perform are grouped. ClearItems snapshots the items so a Reset can be
 * undone, and the explicit IUndoableList members let undo actions edit the list with untyped
 * items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;


namespace GALDALOR.Commons.ModelCore
{
    public class UndoableList<T> : ObservableCollection<T>, IUndoableList
    {
        /// <summary>
        /// The parent.
        /// </summary>
        private readonly IRelationalObject parent;

        /// <summary>
        /// The cleared items.
        /// </summary>
        private List<T> clearedItems;

        /// <summary>
        /// The suppress notifications.
        /// </summary>
        private bool suppressNotifications;

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoableList{T}"/> class.
        /// </summary>
        public UndoableList()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoableList{T}"/> class.
        /// </summary>
        public UndoableList(IRelationalObject parent)
        {
            // With the parameterless constructor parent stays null, so nothing is recorded and
            // nothing is marked modified.
            this.parent = parent;
        }

        /// <summary>
        /// Suppresses the notifications.
        /// </summary>
        public void SuppressNotifications()
        {
            // While set, CollectionChanged is not raised, but undo actions are still recorded and
            // the parent is still marked modified.
            this.suppressNotifications = true;
        }

        /// <summary>
        /// Notifies the collection changed.
        /// </summary>
        public void NotifyCollectionChanged()
        {
            this.suppressNotifications = false;
            // This calls the base handler directly, so listeners get one Reset but no undo action
            // is recorded for it.
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        protected IRelationalObject Parent
        {
            get
            {
                return this.parent;
            }
        }

        /// <summary>
        /// Gets the cleared items.
        /// </summary>
        /// <value>
        /// The cleared items.
        /// </value>
        protected List<T> ClearedItems
        {
            get
            {
                return this.clearedItems;
            }
        }

        void IUndoableList.ClearItems()
        {
            this.ClearItems();
        }

        void IUndoableList.InsertItem(int index, object item)
        {
            // The cast throws if item is not a T.
            this.InsertItem(index, (T)item);
        }

        void IUndoableList.MoveItem(int oldIndex, int newIndex)
        {
            this.MoveItem(oldIndex, newIndex);
        }

        void IUndoableList.RemoveItem(int index)
        {
            this.RemoveItem(index);
        }

        void IUndoableList.SetItem(int index, object item)
        {
            this.SetItem(index, (T)item);
        }

        /// <summary>
        /// Clears the items.
        /// </summary>
        protected override void ClearItems()
        {
            // The snapshot is taken before base clears the list because the Reset event carries no
            // old items; OnCollectionChanged uses it as the old items of the recorded action.
            this.clearedItems = this.ToList();
            base.ClearItems();
        }

        /// <summary>
        /// Moves the item.
        /// </summary>
        /// <param name="oldIndex">
        /// The old index.
        /// </param>
        /// <param name="newIndex">
        /// The new index.
        /// </param>
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            // The move is wrapped in a transaction only when the parent is both undoable and
            // scriptable and its undo service exists and is not suspended; otherwise it runs
            // plainly.
            IUndoableObject undoableParent = this.Parent as IUndoableObject;
            IScriptableObject scriptableParent = this.Parent as IScriptableObject;

            if (undoableParent != null && scriptableParent != null)
            {
                var undoRedoService = undoableParent.GetUndoRedoService();
                var scriptBuilder = scriptableParent.GetScriptBuilder();
                var scriptingService = scriptableParent.GetScriptingService();
                if (undoRedoService != null && !undoRedoService.IsSuspended)
                {
                    string command = null;
                    Dictionary<string, object> variableBindings = null;

                    var scriptableList = this as IScriptableList;
                    // Without a script builder or scripting service, command and bindings stay
                    // null, but the transaction still groups the move.
                    if (scriptBuilder != null && scriptingService != null)
                    {
                        // The property name is null when this list is not an IScriptableList.
                        bool isPropertyScriptable = scriptableParent.IsPropertyScriptable(scriptableList != null ? scriptableList.GetPropertyName() : null);

                        if (isPropertyScriptable)
                        {
                            Dictionary<string, object> variables = ScriptingUtilities.GetReferenceNames(new object[] { scriptableParent });
                            // Only the trimmed names get reference statements, while the full set
                            // is bound and passed to InvokeMethod.
                            var trimmedVariables = scriptingService.RemoveReferencesInContext(variables);

                            string parentReferenceStatements = scriptBuilder.BuildReferenceStatements(trimmedVariables);
                            variableBindings = scriptingService.BindVariables(variables);

                            // The command is the reference statements followed by a call on the
                            // parent to the list property's Move method with both indexes, e.g.
                            // Items.Move for a property named Items.
                            command = parentReferenceStatements
                                      + scriptBuilder.InvokeMethod(
                                          null,
                                          scriptableParent,
                                          ((scriptableList != null ? scriptableList.GetPropertyName() : null) + ".Move"),
                                          variables,
                                          oldIndex,
                                          newIndex);

                        }
                    }

                    // The Remove and Add actions recorded by MoveItemInternal go into this
                    // transaction, and Complete commits them together.
                    using (var scope = new UndoTransactionScope(undoRedoService, command, variableBindings))
                    {
                        this.MoveItemInternal(oldIndex, newIndex);
                        scope.Complete();
                    }
                    return;
                }
            }

            this.MoveItemInternal(oldIndex, newIndex);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Collections.ObjectModel.ObservableCollection`1.CollectionChanged"/> event with the provided arguments.
        /// </summary>
        /// <param name="e">Arguments of the event being raised.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Suppression affects only the event; recording below still runs.
            if (!this.suppressNotifications)
            {
                base.OnCollectionChanged(e);
            }

            IUndoableObject undoableParent = this.Parent as IUndoableObject;
            if (undoableParent != null)
            {
                IUndoRedoService undoRedoService = undoableParent.GetUndoRedoService();
                // A suspended service records nothing; UndoRedoService's Undo and Redo run under a
                // suspension scope, so replaying an action does not record a new one.
                if (undoRedoService != null && !undoRedoService.IsSuspended)
                {
                    undoRedoService.AddUndoRedoAction(this.GetCollectionChangeUndoRedoAction(e));
                }
            }

            // The Clear snapshot is dropped after one use so a later change does not pick it up as
            // its old items.
            this.clearedItems = null;

            // A list built with the parameterless constructor has no parent to mark as modified.
            if (this.Parent != null)
            {
                this.Parent.SetRootModified();
            }
        }

        /// <summary>
        /// Gets the undo redo action for collection changes.
        /// </summary>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        /// <returns>
        /// The undo redo action.
        /// </returns>
        protected virtual UndoRedoActionBase GetCollectionChangeUndoRedoAction(NotifyCollectionChangedEventArgs e)
        {

            IScriptableObject scriptableParent = this.Parent as IScriptableObject;
            var scriptingService = scriptableParent != null ? scriptableParent.GetScriptingService() : null;
            IScriptBuilder scriptBuilder = scriptableParent != null ? scriptableParent.GetScriptBuilder() : null;
            var journalService = scriptableParent != null ? scriptableParent.GetJournalService() : null;

            string command = string.Empty;
            Dictionary<string, object> variableBindings = null;
            var scriptableList = this as IScriptableList;
            // A command is built only when the parent is scriptable and has a scripting service, a
            // script builder and an unsuspended journal service; otherwise command stays empty and
            // bindings null.
            if (scriptingService != null && scriptBuilder != null && journalService != null && !journalService.IsSuspended)
            {
                bool isPropertyScriptable = scriptableParent.IsPropertyScriptable(scriptableList != null ? scriptableList.GetPropertyName() : null);

                if (isPropertyScriptable)
                {
                    var variables = ScriptingUtilities.GetReferenceNames(new object[] { scriptableParent });
                    var trimmedVariables = scriptingService.RemoveReferencesInContext(variables);

                    string parentReferenceStatements = scriptBuilder != null ? scriptBuilder.BuildReferenceStatements(trimmedVariables) : null;
                    // When the list implements IScriptableList, it builds the change script from
                    // the event's action, items and indexes.
                    string changeCollectionScript = scriptableList != null ? scriptableList.BuildCollectionChangeScript(scriptBuilder, e.Action, e.NewItems, e.OldItems, e.NewStartingIndex, e.OldStartingIndex, variables) : null;

                    command = parentReferenceStatements + changeCollectionScript;
                    variableBindings = scriptingService.BindVariables(trimmedVariables);
                }
            }

            // ClearedItems takes precedence over e.OldItems; for a Clear that is how the removed
            // elements reach the action.
            return new CollectionChangeUndoRedoAction(this, e.Action, e.NewItems, this.ClearedItems ?? e.OldItems, e.NewStartingIndex, e.OldStartingIndex, command, variableBindings);


        }

        /// <summary>
        /// Moves the item internal.
        /// </summary>
        /// <param name="oldIndex">
        /// The old index.
        /// </param>
        /// <param name="newIndex">
        /// The new index.
        /// </param>
        private void MoveItemInternal(int oldIndex, int newIndex)
        {
            // RemoveAt then Insert raises and records two changes, Remove then Add; newIndex
            // applies to the list after removal, e.g. moving 0 to 2 in [a, b, c, d] gives [b, c,
            // a, d].
            var item = this[oldIndex];
            this.RemoveAt(oldIndex);
            this.Insert(newIndex, item);
        }
    }
}
