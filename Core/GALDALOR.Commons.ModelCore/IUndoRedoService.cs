namespace GALDALOR.Commons.ModelCore
{
    using System.Collections.Generic;

    /// <summary>
    /// The intent of the IUndoRedoService interface is to encapsulate all aspects 
    /// of undo and redo in the whole application in one interface. 
    /// Currently the IUndoRedoService is designed in association with IScriptableObject.
    /// It can be extended to other parts other than IScriptableObject as observed necessary. 
    /// </summary>
    public interface IUndoRedoService
    {
        #region Properties
        /// <summary>
        /// Gets a value indicating whether we're within the scope of a undo transaction.
        /// </summary>
        bool IsInUndoScope { get; }

        /// <summary>
        /// Gets a value indicating whether we're within the scope of a redo transaction.
        /// </summary>
        bool IsInRedoScope { get; }

        /// <summary>
        /// Gets a value indicating whether we're within the scope of a undo transaction or not.
        /// </summary>
        bool IsInUndoTransactionScope { get; }

        /// <summary>
        /// Indicates whether the undo redo service is suspended.
        /// The undo redo service can be suspended by other components when 
        /// the user takes an action (Undo, Redo, Add, Delete etc) in the user interface.
        /// This avoids intermediate updates to be added to the undo stack.
        /// </summary>
        bool IsSuspended { get; }

        /// <summary>
        /// Gets or sets the max stack length.
        /// </summary>
        int MaxStackLength { get; set; }

        /// <summary>
        /// Gets or sets the undo command type.
        /// </summary>
        UndoCommandType UndoCommandType { get; set; }
        #endregion
        
        /// <summary>
        /// This method adds an action to the undo redo service stack.
        /// </summary>
        /// <param name="action">The action.</param>
        void AddUndoRedoAction(UndoRedoActionBase action);

        /// <summary>
        /// This method suspends the UndoRedo service.
        /// </summary>
        void BeginSuspend();

        /// <summary>
        /// This method begins an undo transation for the given command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="oldVariableBindings">The old variable bindings.</param>
        void BeginUndoTransaction(string command, Dictionary<string, object> oldVariableBindings);

        /// <summary>
        /// This method checks if the model can be redone.
        /// </summary>
        /// <returns>True if the model can be redone.</returns>
        bool CanRedo();

        /// <summary>
        /// This method checks if the model can be undone.
        /// </summary>
        /// <returns>True if the model can be undone.</returns>
        bool CanUndo();

        /// <summary>
        /// This method cancels an undo transaction.
        /// </summary>
        void CancelUndoTransaction();

        /// <summary>
        /// This method clears the undo redo service.
        /// </summary>
        void Clear();

        /// <summary>
        /// This method ends the suspension of the undo redo service.
        /// </summary>
        void EndSuspend();

        /// <summary>
        /// Ends an undo transaction.
        /// </summary>
        void EndUndoTransaction();

        /// <summary>
        /// This method performs the redo action.
        /// </summary>
        void Redo();

        /// <summary>
        /// This method performs the undo action.
        /// </summary>
        void Undo();

        /// <summary>
        /// Appends to the journal within the undo transaction scope.
        /// </summary>
        void AppendJournalInUndoTransactionScope();
    }
}
