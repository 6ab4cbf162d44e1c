/*
 * An undo/redo step that only restores script variable bindings. Do binds the stored values and
 * returns a step of the same kind holding what BindVariables returned, so undo and redo swap the
 * bindings back and forth.
 */
using System.Collections.Generic;
using OBBEBEX.Sigma.ModelCore;

namespace GALDALOR.Commons.ModelCore
{
    public class BindVariableUndoRedoAction : UndoRedoActionBase
    {
        public BindVariableUndoRedoAction(string command, Dictionary<string, object> oldVariableBindings)
            : base(command, oldVariableBindings)
        {
        }

        public override UndoRedoActionBase Do(IScriptingService scriptingService)
        {
            var oldValues = scriptingService.BindVariables(this.OldVariableBindings);

            return new BindVariableUndoRedoAction(this.Command, oldValues);
        }
    }
}
