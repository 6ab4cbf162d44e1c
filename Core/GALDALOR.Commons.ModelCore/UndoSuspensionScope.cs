/*
 * Suspends undo recording for the life of a using block, calling BeginSuspend on construction and
 * EndSuspend in Dispose; with a null service both steps do nothing. Each Dispose call ends one
 * suspension level.
 */
using System;

namespace GALDALOR.Commons.ModelCore
{
    public class UndoSuspensionScope : IDisposable
    {
        #region Fields

        private readonly IUndoRedoService undoRedoService;

        public UndoSuspensionScope(IUndoRedoService undoRedoService)
        {
            this.undoRedoService = undoRedoService;

            if (undoRedoService != null)
            {
                undoRedoService.BeginSuspend();
            }
        }

        public void Dispose()
        {
            if (this.undoRedoService != null)
            {
                undoRedoService.EndSuspend();
            }
        }
        #endregion
    }
}
