/*
 * Undoes the deletion of one element from a child list. Do puts Target back into Children at
 * Index, swaps in the stored scripting variable bindings, and returns a NewInstanceUndoRedoAction
 * built from the same parent, list, target, index and name, carrying the bindings that were
 * replaced.
 */
using System.Collections;
using System.Collections.Generic;
using OBBEBEX.Sigma.ModelCore;

namespace GALDALOR.Commons.ModelCore
{
    public class DeleteInstanceUndoRedoAction : UndoRedoActionBase
    {
        public DeleteInstanceUndoRedoAction(IScriptableObject parent, IList children, object target, int index, string instanceName, string command, Dictionary<string, object> oldVariableBindings = null)
            : base(command, oldVariableBindings)
        {
            this.Parent = parent;
            this.Children = children;
            this.Target = target;
            this.Index = index;
            this.InstanceName = instanceName;
        }

        public object Target { get; set; }

        public IScriptableObject Parent { get; set; }

        public IList Children { get; set; }

        public int Index { get; set; }

        public string InstanceName { get; set; }

        /// <summary>
        /// Reinserts the target at Index. The inverse removes it again from that same index.
        /// </summary>
        public override UndoRedoActionBase Do(IScriptingService scriptingService)
        {
            // Index must lie between 0 and Children.Count for the insert to succeed; all
            // properties are settable, so they can be changed before Do runs.
            this.Children.Insert(this.Index, this.Target);
            var oldVariablesBindings = scriptingService.BindVariables(this.OldVariableBindings);

            return new NewInstanceUndoRedoAction(this.Parent, this.Children, this.Target, this.Index, this.InstanceName, this.Command, oldVariablesBindings);
        }
    }
}
