/*
 * Reverses a rename by setting the target's Name property back to the old name through reflection,
 * and returns a mirror action with the names swapped so the rename can be redone. The constructor
 * rejects a null target, and the target's type must expose a property called Name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;


namespace GALDALOR.Commons.ModelCore
{
    public class RenameUndoRedoAction : UndoRedoActionBase
    {
        private readonly object target;
        private readonly string oldName;
        private readonly string newName;

        public RenameUndoRedoAction(object target, string oldName, string newName, string command, Dictionary<string, object> oldVariableBindings)
            : base(command, oldVariableBindings)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
            this.oldName = oldName;
            this.newName = newName;
        }

        public override UndoRedoActionBase Do(IScriptingService scriptingService)
        {
            // GetRuntimeProperty looks the property up on the runtime type of the target, not on a
            // declared type.
            PropertyInfo propertyInfo = this.target.GetType().GetRuntimeProperty("Name");
            string newName = this.newName;
            propertyInfo.SetValue(this.target, this.oldName, null);
            var variableBindings = scriptingService.BindVariables(this.OldVariableBindings);

            // Renaming A to B is stored as old A and new B; Do sets A and returns an action with
            // old B and new A.
            return new RenameUndoRedoAction(this.target, newName, this.oldName, this.Command, variableBindings);
        }
    }
}
