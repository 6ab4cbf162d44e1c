using System.Collections.Generic;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Base of all undo actions: Do applies the reverse change and returns the action that reverses
    /// it, and Command is the script text journalled for the change.
    /// </summary>
    public abstract class UndoRedoActionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UndoRedoActionBase"/> class.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="oldVariableBindings">The old variable bindings.</param>
        protected UndoRedoActionBase(string command, Dictionary<string, object> oldVariableBindings)
        {
            this.Command = command;
            this.OldVariableBindings = oldVariableBindings;
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        public string Command { get; private set; }

        /// <summary>
        /// Gets the old variable bindings.
        /// </summary>
        public Dictionary<string, object> OldVariableBindings { get; private set; }

        /// <summary>
        /// Performs the undo action.
        /// </summary>
        /// <returns>
        /// The redo action.
        /// </returns>
        public virtual UndoRedoActionBase Do(IScriptingService scriptingService)
        {
            // Returns null by default; the service calls GetCommands on that result, so concrete
            // actions must return an action.
            return null;
        }

        /// <summary>
        /// Returns the command (if not empty).
        /// </summary>
        /// <returns>
        /// The command.
        /// </returns>
        public virtual IEnumerable<string> GetCommands()
        {
            if (string.IsNullOrEmpty(this.Command))
            {
                yield break;
            }

            yield return this.Command;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // For example, a RenameUndoRedoAction with command "x" prints as "Rename x".
            return this.GetType().Name.Replace("UndoRedoAction", string.Empty) + " " + this.Command;
        }
    }
}
