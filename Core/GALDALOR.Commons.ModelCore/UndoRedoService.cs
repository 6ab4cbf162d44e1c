namespace GALDALOR.Commons.ModelCore
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// UndoReds service.
    /// </summary>
    public class UndoRedoService : IUndoRedoService
    {
        /// <summary>
        /// The journal service.
        /// </summary>
        private readonly IJournalService journalService;

        /// <summary>
        /// The redo stack.
        /// </summary>
        private readonly Stack<UndoRedoActionBase> redoStack;

        /// <summary>
        /// The scripting service.
        /// </summary>
        private readonly IScriptingService scriptingService;

        /// <summary>
        /// The undo stack.
        /// </summary>
        private readonly List<UndoRedoActionBase> undoStack;

        /// <summary>
        /// The transaction commands.
        /// </summary>
        private readonly List<string> transactionJournaledCommands = new List<string>();

        /// <summary>
        /// The transaction tree.
        /// </summary>
        private Stack<CompositeUndoRedoAction> transactionTree;

        /// <summary>
        /// The suspension counter.
        /// </summary>
        private int suspensionCounter;

        /// <summary>
        /// The transaction top action.
        /// </summary>
        private CompositeUndoRedoAction transactionTopAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoRedoService"/> class.
        /// </summary>
        public UndoRedoService(IJournalService journalService, IScriptingService scriptingService)
        {
            // One service records history for a model; the journal must be set before any
            // recording outside a transaction, since AddUndoRedoAction and Redo call it unchecked.
            this.journalService = journalService;
            this.scriptingService = scriptingService;
            this.undoStack = new List<UndoRedoActionBase>();
            this.redoStack = new Stack<UndoRedoActionBase>();
            this.UndoCommandType = UndoCommandType.AppendCommand;
            // At most 100 undo steps are kept by default; older ones are dropped first.
            this.MaxStackLength = 100;
        }

        /// <summary>
        /// Gets a value indicating whether the undo history is currently in an undo transaction scope.
        /// </summary>
        public bool IsInUndoTransactionScope
        {
            get
            {
                return this.transactionTree != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the undo history is currently in a suspended scope.
        /// </summary>
        public bool IsSuspended
        {
            get
            {
                return this.suspensionCounter > 0;
            }
        }

        /// <summary>
        /// Gets or sets the modifiable.
        /// </summary>
        public IModifiableObject Modifiable { get; set; }

        /// <summary>
        /// Gets a value indicating whether the undo history is currently in an undo scope.
        /// </summary>
        public bool IsInUndoScope { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the undo history is currently in a redo scope.
        /// </summary>
        public bool IsInRedoScope { get; private set; }

        /// <summary>
        /// Gets or sets the maximum length of the undo/redo stacks.
        /// </summary>
        public int MaxStackLength { get; set; }

        /// <summary>
        /// Gets or sets the type of the undo command.
        /// </summary>
        /// <value>
        /// The type of the undo command.
        /// </value>
        public UndoCommandType UndoCommandType { get; set; }

        /// <summary>
        /// Inserts an undo redo action onto the undo stack or component in the undo tree, depending on whether an undo transaction is in progress.
        /// </summary>
        /// <param name="action">
        /// The action to insert onto the stack or tree.
        /// </param>
        public void AddUndoRedoAction(UndoRedoActionBase action)
        {
            // While suspended, actions are dropped entirely; nothing is journalled or stacked.
            if (this.IsSuspended)
            {
                return;
            }

            // handle the IsModified property.
            if (this.Modifiable != null && !this.Modifiable.IsModified)
            {
                // While the model is unmodified, the action is wrapped so undoing back to this
                // point can restore the unmodified state.
                action = new NotModifiedUndoRedoAction(this.Modifiable, action);
            }

            // Outside a transaction the command is journalled right away; inside one it waits
            // until the outermost transaction ends.
            if (!this.IsInUndoTransactionScope)
            {
                foreach (string item in action.GetCommands())
                {
                    this.journalService.Append(item);
                }

                this.AddUndoRedoActionInternal(action);
                return;
            }

            this.transactionTree.Peek().AddAction(action);
        }

        /// <summary>
        /// Starts a suspend scope.
        /// </summary>
        public void BeginSuspend()
        {
            // The counter lets suspensions nest; recording resumes only when every Begin has a
            // matching End.
            Interlocked.Add(ref this.suspensionCounter, 1);
        }

        /// <summary>
        /// Starts an undo transaction.
        /// </summary>
        /// <param name="command">The undo command.</param>
        /// <param name="oldVariableBindings">The old variable bindings.</param>
        public void BeginUndoTransaction(string command, Dictionary<string, object> oldVariableBindings)
        {
            // A transaction begun while suspended is not started, so the matching End or Cancel
            // must also run while suspended, or they will pop the wrong level.
            if (this.IsSuspended)
            {
                return;
            }

            var action = new CompositeUndoRedoAction(command, oldVariableBindings);

            // if the transaction has not started
            if (this.transactionTree == null)
            {
                this.transactionTree = new Stack<CompositeUndoRedoAction>();
                this.transactionTopAction = action;
                // The outermost transaction starts a fresh count of journalled commands.
                this.transactionJournaledCommands.Clear();
            }
            else
            {
                // set the new action as a child of the current transaction
                this.transactionTree.Peek().AddAction(action);
            }

            // set the current command
            this.transactionTree.Push(action);
        }

        /// <summary>
        /// Checks whether redo is currently available.
        /// </summary>
        /// <returns>
        /// True if redo is available, false if not.
        /// </returns>
        public bool CanRedo()
        {
            return this.redoStack.Count > 0;
        }

        /// <summary>
        /// Checks whether undo is currently available.
        /// </summary>
        /// <returns>
        /// True if undo is available, false if not.
        /// </returns>
        public bool CanUndo()
        {
            return this.undoStack.Count > 0;
        }

        /// <summary>
        /// Cancels an undo transaction, removing the current action and performing any undo actions previously associated with it.
        /// </summary>
        public void CancelUndoTransaction()
        {
            if (this.IsSuspended)
            {
                return;
            }

            // Suspension keeps the reverse steps from being recorded as new actions.
            using (new UndoSuspensionScope(this))
            {
                var transactionAction = this.transactionTree.Pop();
                // The cancelled transaction's changes are undone in place and its redo action is
                // thrown away.
                transactionAction.Do(this.scriptingService);

                if (this.transactionTree.Count == 0)
                {
                    this.transactionTree = null;
                    this.transactionTopAction = null;
                    this.transactionJournaledCommands.Clear();

                }
                else
                {
                    // A cancelled inner transaction is detached from its parent, so the outer
                    // commit leaves it out.
                    this.transactionTree.Peek().RemoveAction(transactionAction);
                }
            }
        }

        /// <summary>
        /// Clears the undo and redo stacks.
        /// </summary>
        public void Clear()
        {
            this.undoStack.Clear();
            this.redoStack.Clear();
            // The modified target is dropped as well, so it must be set again to track the
            // unmodified state.
            this.Modifiable = null;
        }

        /// <summary>
        /// Ends the suspend scope.
        /// </summary>
        public void EndSuspend()
        {
            Interlocked.Add(ref this.suspensionCounter, -1);
        }

        /// <summary>
        /// Ends an undo transaction, either committing the transaction to the undo stack (if it is the top level of the transaction tree) or setting the previous actions current action to the completed transaction (if there are other transactions in the transaction tree).
        /// </summary>
        public void EndUndoTransaction()
        {
            if (this.IsSuspended)
            {
                return;
            }

            if (this.transactionTree == null)
            {
                // This is raised when the outermost transaction was already cancelled or never
                // began.
                throw new InvalidOperationException("The transaction has already been cancelled.");
            }

            var action = this.transactionTree.Pop();

            // Only the outermost end commits; inner transactions stay as children of their parent.
            if (this.transactionTree.Count == 0)
            {
                // Each command is trimmed of line breaks and joined into one journal entry, so a
                // transaction is journalled as one block.
                char[] trimChars = Environment.NewLine.ToCharArray();
                var command = string.Join(Environment.NewLine, action.GetCommands().Skip(this.transactionJournaledCommands.Count).Select(a => a.Trim(trimChars)));

                if (this.journalService != null)
                {
                    this.journalService.Append(command);  
                }

                this.transactionTree = null;
                this.transactionTopAction = null;
                this.transactionJournaledCommands.Clear();
                this.AddUndoRedoActionInternal(action);
            }
        }

        /// <summary>
        /// Performs the next redo action.
        /// </summary>
        public void Redo()
        {

            // Redo is refused while suspended or inside a transaction, so history never changes
            // during a recording.
            if (!this.CanRedo() || this.IsSuspended || this.IsInUndoTransactionScope)
            {
                return;
            }

            this.IsInRedoScope = true;
            try
            {
                using (new UndoSuspensionScope(this))
                {
                    // Suspension keeps the actions raised by the replayed changes from being
                    // recorded again; the journal gets the redo action's own commands.
                    UndoRedoActionBase doAction = this.redoStack.Pop().Do(this.scriptingService);
                    foreach (string command in doAction.GetCommands())
                    {
                        this.journalService.Append(command);
                    }

                    // The redo stack is kept here; AddUndoRedoActionInternal would clear it.
                    this.undoStack.Add(doAction);
                }
            }
            finally
            {
                this.IsInRedoScope = false;
            }
        }

        /// <summary>
        /// Performs the next undo action.
        /// </summary>
        public void Undo()
        {

            if (!this.CanUndo() || this.IsSuspended || this.IsInUndoTransactionScope)
            {
                return;
            }

            this.IsInUndoScope = true;
            try
            {
                using (new UndoSuspensionScope(this))
                {
                    UndoRedoActionBase action = this.undoStack.Last();
                    this.undoStack.RemoveAt(this.undoStack.Count - 1);
                    UndoRedoActionBase undoAction = action.Do(this.scriptingService);
                    // The commands of the undone action decide the journal update: RemoveCommand
                    // removes them, and the default appends them again.
                    var undoCommands = action.GetCommands().ToList();
                    if (undoCommands.Count > 0)
                    {
                        if (this.UndoCommandType == UndoCommandType.RemoveCommand)
                        {
                            if (this.journalService != null)
                            {
                                this.journalService.Remove(undoCommands);  
                            }
                        }
                        else
                        {
                            if (this.journalService != null)
                            {
                                this.journalService.Append(undoCommands);  
                            }
                        }
                    }

                    // The reverse action goes onto the redo stack and is never null for the shown
                    // actions.
                    this.redoStack.Push(undoAction);
                }
            }
            finally
            {
                this.IsInUndoScope = false;
            }
        }

        /// <summary>
        /// Appends any added commands to the journal.
        /// </summary>
        public void AppendJournalInUndoTransactionScope()
        {
            // This journals the commands recorded so far in an open transaction, without waiting
            // for it to end.
            if (!this.IsInUndoTransactionScope)
            {
                return;
            }

            if (this.transactionTopAction == null)
            {
                return;
            }

            var totalCommands = this.transactionTopAction.GetCommands().ToList();
            int transactionCommands = this.transactionJournaledCommands.Count;

            // Commands already journalled are skipped by count; for example, with 5 commands in
            // total and 3 journalled, only the last 2 are appended.
            if (transactionCommands >= totalCommands.Count)
            {
                return;
            }

            var newCommands =
                totalCommands.GetRange(transactionCommands, totalCommands.Count - transactionCommands);
            foreach (var newCommand in newCommands)
            {
                this.transactionJournaledCommands.Add(newCommand);
                this.journalService.Append(newCommand); 
            }

            this.journalService.SyncContentToMainJournal(); 
        }

        /// <summary>
        /// Inserts an action directly into the undo stack.
        /// </summary>
        /// <param name="action">
        /// The action to add.
        /// </param>
        private void AddUndoRedoActionInternal(UndoRedoActionBase action)
        {

            if (this.IsSuspended)
            {
                return;
            }

            // The oldest entry is dropped only when the stack is exactly at the limit; lowering
            // MaxStackLength below the current count does not trim it.
            if (this.undoStack.Count == this.MaxStackLength && this.undoStack.Count > 0)
            {
                this.undoStack.RemoveAt(0);
            }

            this.undoStack.Add(action);
            // A new action always discards the redo history.
            this.redoStack.Clear();
        }
    }
}
