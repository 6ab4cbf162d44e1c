/*
 * Restores one property value by reflection and returns the opposite change. Do sets OldValue on
 * Target, then rebinds the stored variables. It returns a new action with the two values swapped,
 * so undo and redo alternate between them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using OBBEBEX.Sigma.ModelCore;

namespace GALDALOR.Commons.ModelCore
{
    public class PropertyChangeUndoRedoAction : UndoRedoActionBase
    {
        public PropertyChangeUndoRedoAction(object target, string propertyName, object oldValue, object newValue, string command, Dictionary<string, object> oldVariableBindings)
            : base(command, oldVariableBindings)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            else if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            this.Target = target;
            this.PropertyName = propertyName;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public object NewValue { get; set; }

        public object OldValue { get; set; }

        public string PropertyName { get; set; }

        public object Target { get; set; }

        public override UndoRedoActionBase Do(IScriptingService scriptingService)
        {
            // The property is looked up by name on the runtime type of Target, so it must exist
            // there and have a setter.
            var propertyInfo = this.Target.GetType().GetRuntimeProperty(this.PropertyName);

            var value = this.NewValue;
            propertyInfo.SetValue(this.Target, this.OldValue, null);
            var oldValues = scriptingService.BindVariables(this.OldVariableBindings);

            // For example, a change recorded with OldValue 5 and NewValue 8 sets 5 here and
            // returns an action with OldValue 8 and NewValue 5, which sets 8 when it runs.
            return new PropertyChangeUndoRedoAction(this.Target, this.PropertyName, value, this.OldValue, this.Command, oldValues);
        }
    }
}
