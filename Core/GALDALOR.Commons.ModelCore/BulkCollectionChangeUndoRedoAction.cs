/*
 * Records one bulk change on an IBulkCollection and replays its inverse. Do first rebinds the
 * stored script variables. It then applies the opposite range operation to Target and returns a
 * new action that describes how to reverse that step, so undo and redo can run one after another.
 * The NotifyCollectionChangedAction value picks the operation: Reset and Remove add items back,
 * Add removes them, and Replace writes the old items over. Any other action throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using OBBEBEX.Sigma.ModelCore;

namespace GALDALOR.Commons.ModelCore
{
    public sealed class BulkCollectionChangeUndoRedoAction : UndoRedoActionBase
    {
        public BulkCollectionChangeUndoRedoAction(IBulkCollection target, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, string command, Dictionary<string, object> oldVariableBindings)
            : base(command, oldVariableBindings)
        {
            // Only the target is checked. Either item list may be null, and the actions that Do
            // builds pass -1 for an index they do not use.
            this.Target = target ?? throw new ArgumentNullException("target");
            this.Action = action;
            this.OldItems = oldItems;
            this.NewItems = newItems;
            this.OldStartingIndex = oldStartingIndex;
            this.NewStartingIndex = newStartingIndex;
        }

        public NotifyCollectionChangedAction Action { get; }

        public IList NewItems { get; }

        public int NewStartingIndex { get; }

        public IList OldItems { get; }

        public int OldStartingIndex { get; }

        public IBulkCollection Target { get; }

        public override UndoRedoActionBase Do(IScriptingService scriptingService)
        {
            // Bindings are restored before the collection is changed, and the dictionary returned
            // here becomes the bindings of the inverse action.
            var oldVariablesBindings = scriptingService.BindVariables(this.OldVariableBindings);
            switch (this.Action)
            {
                // The collection is not cleared here. OldItems are added again at the front, and
                // the inverse is an Add of the same items starting at 0.
                case NotifyCollectionChangedAction.Reset:
                    // Note: We do not clear the elements as this is not undoable, so we rather keep them.
                    // Clearing and adding items works for LoadCase.LoadItems, but all iterators are invalidated, therefore this does not work for flex members
                    if (this.OldItems != null)
                    {
                        this.Target.AddRange(this.OldItems, 0);
                    }
                    return new BulkCollectionChangeUndoRedoAction(this.Target, NotifyCollectionChangedAction.Add, this.OldItems, null, 0, -1, this.Command, oldVariablesBindings);

                case NotifyCollectionChangedAction.Add:
                    if (this.NewItems != null)
                    {
                        // Items are removed as a range, by identity and not by position. For
                        // example, an Add of [a, b] at index 3 removes a and b here and returns a
                        // Remove with OldItems [a, b] and OldStartingIndex 3, which puts them back
                        // at 3 when it runs.
                        this.Target.RemoveRange(this.NewItems);
                    }
                    return new BulkCollectionChangeUndoRedoAction(this.Target, NotifyCollectionChangedAction.Remove, null, this.NewItems, -1, this.NewStartingIndex, this.Command, oldVariablesBindings);

                case NotifyCollectionChangedAction.Remove:
                    if (this.OldItems != null)
                    {
                        // Restores the removed items at their old position, and the inverse is an
                        // Add of those same items at that index.
                        this.Target.AddRange(this.OldItems, this.OldStartingIndex);
                    }
                    return new BulkCollectionChangeUndoRedoAction(this.Target, NotifyCollectionChangedAction.Add, this.OldItems, null, this.OldStartingIndex, -1, this.Command, oldVariablesBindings);

                case NotifyCollectionChangedAction.Replace:
                    if (this.OldItems != null)
                    {
                        // Writes OldItems over the range starting at OldStartingIndex. The
                        // returned action carries the same item lists and indexes as this one.
                        this.Target.AddOrReplaceRange(this.OldItems, this.OldStartingIndex);
                    }
                    return new BulkCollectionChangeUndoRedoAction(this.Target, NotifyCollectionChangedAction.Replace, this.OldItems, this.NewItems, this.OldStartingIndex, this.NewStartingIndex, this.Command, oldVariablesBindings);
            }
            // Move, and any action not listed above, reaches this line.
            throw new InvalidOperationException($"Unsupported collection change action: {this.Action}");
        }
    }
}
