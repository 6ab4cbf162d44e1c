/*
 * Suspends undo/redo and journal recording for the lifetime of the object: the constructor calls
 * BeginSuspend on each service that is not null, and Dispose calls EndSuspend on the same ones, so
 * it belongs in a using block.
 */
using GALDALOR.Commons.ModelCore;
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public class InitializationScope : IDisposable
    {
        private readonly IUndoRedoService undoRedoService;
        private readonly IJournalService journalService;

        public InitializationScope(IUndoRedoService undoRedoService, IJournalService journalService)
        {
            this.undoRedoService = undoRedoService;
			if (this.undoRedoService != null) {
				this.undoRedoService.BeginSuspend();
			}
			this.journalService = journalService;

			if (journalService != null) {
				this.journalService.BeginSuspend();
			}
        }

        public void Dispose()
        {
			if (undoRedoService != null) {
				undoRedoService.EndSuspend();
			}
			if (journalService != null) {
				journalService.EndSuspend();
			}
        }
    }
}
