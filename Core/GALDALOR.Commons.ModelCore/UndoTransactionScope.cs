/*
 * Wraps an undo transaction in a using block. Construction locks the service object with Monitor
 * and begins the transaction, Complete ends it, and Dispose cancels it unless Complete ran, then
 * releases the lock. The lock is held from construction until Dispose, so other threads locking
 * the same service wait, and Dispose must run on the thread that created the scope.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace GALDALOR.Commons.ModelCore
{
    public sealed class UndoTransactionScope : IDisposable
    {
        public UndoTransactionScope(IUndoRedoService undoRedoService, string command = null, Dictionary<string, object> oldVariableBindings = null)
        {
            this.undoRedoService = undoRedoService;
            this.InitializeScope(command, oldVariableBindings);
        }

        /// <summary>
        /// Gets a value indicating whether the scope has been completed.
        /// </summary>
        public bool IsCompleted { get; private set; }

        /// <summary>
        /// Completes the current transaction scope.
        /// </summary>
        public void Complete()
        {
            if (this.undoRedoService != null)
            {
                this.undoRedoService.EndUndoTransaction();
                // IsCompleted is set only after EndUndoTransaction returns, so if that call
                // throws, Dispose still cancels.
                this.IsCompleted = true;
            }
        }

        public void Dispose()
        {
            // The open-transaction check skips cancelling when none is open, e.g. when a suspended
            // service ignored BeginUndoTransaction.
            if (!this.IsCompleted && this.undoRedoService != null && this.undoRedoService.IsInUndoTransactionScope)
            {
                this.undoRedoService.CancelUndoTransaction();
            }

            if (this.undoRedoService != null)
            {
                Monitor.Exit(this.undoRedoService);
            }
        }

        /// <summary>
        /// Initializes the scope.
        /// </summary>
        private void InitializeScope(string command, Dictionary<string, object> oldVariableBindings)
        {
            if (this.undoRedoService != null)
            {
                Monitor.Enter(this.undoRedoService);
                this.undoRedoService.BeginUndoTransaction(command, oldVariableBindings);
            }
        }
        private readonly IUndoRedoService undoRedoService;
    }
}
