using System.Collections.Generic;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Performs the inner action and then marks the modifiable object as
    /// not modified. The commands of this action are those of the inner
    /// action.
    /// </summary>
    public class NotModifiedUndoRedoAction : UndoRedoActionBase
    {
        public NotModifiedUndoRedoAction(IModifiableObject modifiable, UndoRedoActionBase innerAction)
            : base(string.Empty, null)
        {
            this.Modifiable = modifiable;
            this.InnerAction = innerAction;
        }

        public UndoRedoActionBase InnerAction { get; set; }

        public IModifiableObject Modifiable { get; set; }

        /// <summary>
        /// The flag is cleared after the inner action, because that action may set it. The returned
        /// inverse is not wrapped, so the flag is cleared only on this pass.
        /// </summary>
        public override UndoRedoActionBase Do(IScriptingService scriptingService)
        {
            var inverseAction = this.InnerAction.Do(scriptingService);
            this.Modifiable.IsModified = false;
            return inverseAction;
        }

        public override IEnumerable<string> GetCommands()
        {
            return this.InnerAction.GetCommands();
        }
    }
}
