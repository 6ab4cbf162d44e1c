namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Defines almost the same API as the {System.Windows.Input.ICommand}"/> interface.
    /// 
    /// The reason for having this interface was so that we could track 
    /// the opposite undo action (Undo for Redo, and Redo for Undo) after 
    /// executing one.
    /// </summary>
    public interface IUndoRedoAction
    {
        /// <summary>
        /// Executes the action.
        /// </summary>
        IUndoRedoAction Do();
    }
}
