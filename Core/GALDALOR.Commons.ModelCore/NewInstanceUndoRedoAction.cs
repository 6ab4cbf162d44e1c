/*
 * The undo side of creating an instance. Do removes the element at Index from Children, then
 * rebinds the stored variables. It returns a DeleteInstanceUndoRedoAction built from the same
 * parent, list, target, index and name, so the creation can be repeated.
 */
using System.Collections;
using System.Collections.Generic;
using OBBEBEX.Sigma.ModelCore;

namespace GALDALOR.Commons.ModelCore
{
    public class NewInstanceUndoRedoAction : UndoRedoActionBase
    {
        public NewInstanceUndoRedoAction(IScriptableObject parent, IList children, object target, int index, string instanceName, string command, Dictionary<string, object> oldVariableBindings) : base(command, oldVariableBindings)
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

        public override UndoRedoActionBase Do(IScriptingService scriptingService)
        {
            // The removal goes by position, not by Target, so Index must still point at the
            // created object in Children.
            this.Children.RemoveAt(this.Index);
            var oldVariablesBindings = scriptingService.BindVariables(this.OldVariableBindings);

            return new DeleteInstanceUndoRedoAction(this.Parent, this.Children, this.Target, this.Index, this.InstanceName, this.Command, oldVariablesBindings);
        }
    }
}
