/*
 * Records one change to a ReferentialList and reverses it when Do runs. Do rebinds the saved
 * variable bindings through the scripting service, applies the inverse of the recorded
 * NotifyCollectionChangedAction to Target, and returns a new action describing that inverse, so
 * the caller can keep it as the redo entry and reverse it in turn. Reset restores the old items
 * from index 0, Add removes the added items, Remove reinserts the removed items, and Replace
 * writes the old items back into their slots; any other action, such as Move, throws
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;


namespace GALDALOR.Commons.ModelCore
{
    public class ReferentialListChangeUndoRedoAction<T> : UndoRedoActionBase where T : ScriptableObject
    {
        /// <summary>
        /// The target is stored as IUndoableList, and Do casts it back to ReferentialList&lt;T&gt;
        /// when it builds the returned action.
        /// </summary>
        public ReferentialListChangeUndoRedoAction(ReferentialList<T> target, NotifyCollectionChangedAction action, System.Collections.IList newItems, System.Collections.IList oldItems, int newStartingIndex, int oldStartingIndex, string command, Dictionary<string, object> oldVariableBindings)
            : base(command, oldVariableBindings)
        {
            Target = target;
            Action = action;
            OldItems = oldItems;
            NewItems = newItems;
            OldStartingIndex = oldStartingIndex;
            NewStartingIndex = newStartingIndex;
        }

        /// <summary>
        /// Gets the action which caused the event to occur.
        /// </summary>
        public NotifyCollectionChangedAction Action { get; private set; }

        /// <summary>
        /// Gets or sets the cleared items.
        /// </summary>
        /// <value>
        /// The cleared items.
        /// </value>
        public System.Collections.IList ClearedItems { get; set; }
  
        /// <summary>
        /// Gets the list of new items involved in the change.
        /// </summary>
        public System.Collections.IList NewItems { get; private set; }

        /// <summary>
        /// Gets the index at which the change occurred.
        /// </summary>
        public int NewStartingIndex { get; private set; }

        /// <summary>
        /// Gets the old items.
        /// </summary>
        /// <value>
        /// The old items.
        /// </value>
        public System.Collections.IList OldItems { get; private set; }

        /// <summary>
        /// Gets the old index.
        /// </summary>
        /// <value>
        /// The old index.
        /// </value>
        public int OldStartingIndex { get; private set; }

        /// <summary>
        /// Gets the target.
        /// </summary>
        /// <value>
        /// The target.
        /// </value>
        public IUndoableList Target { get; private set; }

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
            switch (Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    // With no old items, nothing is reinserted.
                    if (OldItems != null)
                    {
                        // Old items go back from the start in their original order, e.g. [a, b] is
                        // inserted at 0 and then at 1.
                        int index = 0;
                        foreach (var item in OldItems)
                        {
                            this.Target.InsertItem(index++, item);
                        }
                    }
                    
                    // The inverse of a restore is an Add of the same items starting at index 0.
                    return new ReferentialListChangeUndoRedoAction<T>(
                        (ReferentialList<T>)this.Target, 
                        NotifyCollectionChangedAction.Add, 
                        this.OldItems, null, 0, -1, this.Command, variableBindings);
                case NotifyCollectionChangedAction.Add:
                    // Added items are removed through Target.Remove by item rather than by
                    // NewStartingIndex.
                    foreach (var item in NewItems)
                    {
                        Target.Remove(item);
                    }

                    // The redo action is a Remove that holds the items as old items together with
                    // the original start index, so redoing reinserts them there.
                    return new ReferentialListChangeUndoRedoAction<T>(
                        (ReferentialList<T>)this.Target, 
                        NotifyCollectionChangedAction.Remove, 
                        null, this.NewItems, -1, NewStartingIndex, this.Command, variableBindings);

                case NotifyCollectionChangedAction.Remove:
                    // The index is clamped to the current count, so an insert past the end becomes
                    // an append; e.g. OldStartingIndex 5 on a 3-item list restores from index 3.
                    var restoreIndex = Math.Min(this.OldStartingIndex, Target.Count);
                    var oldIndex = restoreIndex;
                    foreach (var item in OldItems)
                    {
                        Target.InsertItem(oldIndex++, item);
                    }

                    // The redo Add records restoreIndex, the clamped position actually used.
                    return new ReferentialListChangeUndoRedoAction<T>(
                        (ReferentialList<T>)this.Target, 
                        NotifyCollectionChangedAction.Add, 
                        this.OldItems, null, restoreIndex, -1, this.Command, variableBindings);
                case NotifyCollectionChangedAction.Replace:
                    // Replace clamps the same way; each old item overwrites one slot from
                    // replaceIndex onward.
                    var replaceIndex = Math.Min(OldStartingIndex, this.Target.Count);
                    var slotIndex = replaceIndex;
                    foreach (var item in OldItems)
                    {
                        Target.SetItem(slotIndex++, item);
                    }

                    // OldItems goes in as the new items and NewItems as the old items, so running
                    // the returned action writes the replacing items back.
                    return new ReferentialListChangeUndoRedoAction<T>(
                        (ReferentialList<T>)this.Target, 
                        NotifyCollectionChangedAction.Replace, 
                        this.OldItems, 
                        this.NewItems, 
                        this.NewStartingIndex, 
                        replaceIndex, 
                        this.Command, 
                        variableBindings);

                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
