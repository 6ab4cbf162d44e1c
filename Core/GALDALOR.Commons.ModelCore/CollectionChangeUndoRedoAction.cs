/*
 * Records one change on an IUndoableList and replays its inverse item by item. Do rebinds the
 * stored script variables, then inserts, removes or sets single elements according to Action. It
 * returns a new action that reverses what it just did, with the bindings that BindVariables
 * returned. ScriptableMatrix records its element replacements with this type, and they come back
 * to the matrix through SetItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using OBBEBEX.Sigma.ModelCore;

namespace GALDALOR.Commons.ModelCore
{
    public sealed class CollectionChangeUndoRedoAction : UndoRedoActionBase
    {
        public CollectionChangeUndoRedoAction(IUndoableList target, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, string command, Dictionary<string, object> oldVariableBindings) : base(command, oldVariableBindings)
        {
            this.Target = target;
            this.Action = action;
            this.OldItems = oldItems;
            this.NewItems = newItems;
            this.OldStartingIndex = oldStartingIndex;
            this.NewStartingIndex = newStartingIndex;
        }

        public NotifyCollectionChangedAction Action { get; }

        /// <summary>
        /// This member is intended for internal use only in order to support delete undo across copy (etc.) of part.
        /// </summary>
        public IList ClearedItems { get; set; }

        public IList NewItems { get; }

        public int NewStartingIndex { get; }

        public IList OldItems { get; }

        public int OldStartingIndex { get; }

        public IUndoableList Target { get; }

        public override UndoRedoActionBase Do(IScriptingService scriptingService)
        {
            // The variables are bound before any element changes. The returned dictionary is
            // handed to the inverse action so that it can restore the bindings in turn.
            var oldVariablesBindings = scriptingService.BindVariables(this.OldVariableBindings);
            switch (this.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    // Note: We do not clear the elements as this is not undoable, so we rather keep them.
                    // Clearing and adding items works for LoadCase.LoadItems, but all iterators are invalidated, therefore this does not work for flex members
                    if (this.OldItems != null)
                    {
                        // Each item goes in at the next position, 0, 1, 2 and so on, so OldItems
                        // comes back at the head of the list in its recorded order.
                        var index = 0;
                        foreach (var item in this.OldItems)
                        {
                            this.Target.InsertItem(index++, item);
                        }
                    }
                    return new CollectionChangeUndoRedoAction(this.Target, NotifyCollectionChangedAction.Add, this.OldItems, null, 0, -1, this.Command, oldVariablesBindings);

                case NotifyCollectionChangedAction.Add:
                    if (this.NewItems != null)
                    {
                        // Each added item is removed by value, not by index, so an item that
                        // occurs twice loses its first match. NewStartingIndex is passed on so
                        // that the inverse Remove reinserts the items at their original place.
                        foreach (var item in this.NewItems)
                        {
                            this.Target.Remove(item);
                        }
                    }
                    return new CollectionChangeUndoRedoAction(this.Target, NotifyCollectionChangedAction.Remove, null, this.NewItems, -1, this.NewStartingIndex, this.Command, oldVariablesBindings);

                case NotifyCollectionChangedAction.Remove:
                    {
                        // Items are reinserted at consecutive indexes from OldStartingIndex. For
                        // example, OldItems [x, y] with OldStartingIndex 2 gives InsertItem(2, x)
                        // and then InsertItem(3, y), which restores the original order.
                        var index = this.OldStartingIndex;
                        // Unlike Reset and Add, this case has no null check, so it needs OldItems
                        // to be set.
                        foreach (var item in this.OldItems)
                        {
                            this.Target.InsertItem(index++, item);
                        }
                        return new CollectionChangeUndoRedoAction(this.Target, NotifyCollectionChangedAction.Add, this.OldItems, null, this.OldStartingIndex, -1, this.Command, oldVariablesBindings);
                    }
                case NotifyCollectionChangedAction.Replace:
                    {
                        var index = this.OldStartingIndex;
                        // Each old item overwrites the slot at the next index through SetItem. The
                        // returned action keeps the same lists and indexes.
                        foreach (var item in this.OldItems)
                        {
                            this.Target.SetItem(index++, item);
                        }
                        return new CollectionChangeUndoRedoAction(this.Target, NotifyCollectionChangedAction.Replace, this.OldItems, this.NewItems, this.OldStartingIndex, this.NewStartingIndex, this.Command, oldVariablesBindings);
                    }
                // Move, and any other action, throws here.
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
