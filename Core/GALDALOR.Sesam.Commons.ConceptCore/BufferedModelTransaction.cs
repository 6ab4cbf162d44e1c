/*
 * Brackets a batch of model edits. The constructor suspends rendering unless it is already
 * suspended, opens an undo scope and suspends change notifications. Complete resumes
 * notifications, completes the undo scope, waits for pending updates and ends the rendering
 * suspension. Dispose disposes the undo scope and, if Complete was never called, resumes
 * notifications itself. Inside an undo or redo scope the constructor returns early, so every
 * service stays null.
 */
using System;
using System.Collections.Generic;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public class BufferedModelTransaction : IDisposable
{
    public const int DefaultUpdateWaitTimeout = 1000;

    private readonly bool renderingServiceInitiallySuspended;
    private IRenderingService renderingService;
    private IChangeNotificationServiceControl changeNotificationService;
    private UndoTransactionScope undoScope;

    public bool IsCompleted { get; private set; }

    /// <summary>
    /// Passed to WaitOnUpdate in both Complete and Dispose. A null maxUpdateWaitTime falls back to
    /// DefaultUpdateWaitTimeout.
    /// </summary>
    public int UpdateWaitTimeout { get; private set; } = DefaultUpdateWaitTimeout;

    public BufferedModelTransaction(IUndoRedoService undoRedoService, IChangeNotificationServiceControl changeNotificationService, IRenderingService renderingService, int? maxUpdateWaitTime = default, string command = null, Dictionary<string, object> oldVariableBindings = null)
    {
        if (undoRedoService != null && (undoRedoService.IsInUndoScope || undoRedoService.IsInRedoScope))
            return;

        this.changeNotificationService = changeNotificationService;
        UpdateWaitTimeout = maxUpdateWaitTime ?? DefaultUpdateWaitTimeout;
        this.renderingService = renderingService;
        // Remembered so that Complete and Dispose end only a suspension this transaction began,
        // leaving an outer suspension in place.
        renderingServiceInitiallySuspended = renderingService?.IsSuspended ?? false;
        if (!renderingServiceInitiallySuspended)
        {
            this.renderingService?.BeginSuspend();
        }

        if (undoRedoService != null)
        {
            undoScope = new UndoTransactionScope(undoRedoService, command, oldVariableBindings);
        }

        this.changeNotificationService?.Suspend();
    }

    public void Complete()
    {
        // Notifications resume before the undo scope completes, and the wait for updates follows
        // both.
        changeNotificationService?.Resume();

        undoScope?.Complete();

        changeNotificationService?.WaitOnUpdate(UpdateWaitTimeout);

        if (renderingService is { IsSuspended: true } && !renderingServiceInitiallySuspended)
        {
            renderingService.EndSuspend(false);
        }

        IsCompleted = true;
    }

    public void Dispose()
    {
        undoScope?.Dispose();

        // Only an uncompleted transaction whose notifications are still suspended resumes them
        // here, because Complete has already resumed them otherwise.
        if (!IsCompleted && changeNotificationService is { State: NotificationWorkerState.Suspended })
        {
            changeNotificationService.Resume();
            changeNotificationService.WaitOnUpdate(UpdateWaitTimeout);
        }

        if (renderingService is { IsSuspended: true } && !renderingServiceInitiallySuspended)
        {
            renderingService.EndSuspend();
        }

        changeNotificationService = null;
        undoScope = null;
        renderingService = null;
    }
}
