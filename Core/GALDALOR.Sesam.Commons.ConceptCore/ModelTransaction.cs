using System;
using System.Collections.Generic;
using GALDALOR.Commons.ModelCore;


namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Combines ConceptCore ModelTransaction implementation with an undo scope
/// </summary>
public class ModelTransaction : IDisposable
{
    /// <summary>
    /// Suspends rendering and change notifications and opens an undo scope for one user command;
    /// Complete commits, Dispose always releases.
    /// </summary>
    private readonly bool renderingServiceInitiallySuspended;
    private IRenderingService renderingService;
    private IChangeNotificationServiceControl changeNotificationService;
    private UndoTransactionScope undoScope;

    /// <summary>
    /// Initializes a new instance of the <see cref="ModelTransaction"/> class.
    /// </summary>
    /// <param name="undoRedoService"></param>
    /// <param name="changeNotificationService">The model to be suspended/resumed..</param>
    /// <param name="renderingService">The rendering service to be suspended/resumed.</param>
    /// <param name="command">A text description of the content of this transaction.</param>
    public ModelTransaction(IUndoRedoService undoRedoService, IChangeNotificationServiceControl changeNotificationService, IRenderingService renderingService, string command = null, Dictionary<string, object> oldVariableBindings = null )
    {
        // Inside undo or redo nothing is suspended and no scope is opened, so Complete and Dispose
        // do nothing with the services.
        if (undoRedoService != null)
        {
            if(undoRedoService.IsInUndoScope || undoRedoService.IsInRedoScope)
                // No need to do anything if we are in an undo/redo scope. Changes were done inside the undo scope.
                return;
        }

        this.changeNotificationService = changeNotificationService;
        this.renderingService = renderingService;
        // A renderer that was already suspended belongs to an outer caller and is left alone.
        renderingServiceInitiallySuspended = renderingService?.IsSuspended ?? false;

        if (!renderingServiceInitiallySuspended)
        {
            this.renderingService?.BeginSuspend();
        }

        if (undoRedoService != null)
        {
            // Opened after rendering is paused and before notifications are suspended.
            undoScope = new UndoTransactionScope(undoRedoService, command, oldVariableBindings);
        }

        this.changeNotificationService?.Suspend();
    }

    /// <summary>
    /// Indicates if this model transaction has been completed successfully.
    /// </summary>
    public bool IsCompleted { get; private set; }

    /// <summary>
    /// Indicates to this model transaction that all changes since its creation should be included in the operation.
    /// </summary>
    public void Complete()
    {
        // Notifications resume before the undo scope completes, and rendering only afterwards.
        changeNotificationService?.Resume();

        undoScope?.Complete();

        // Only ends a suspension this instance began.
        if (renderingService is { IsSuspended: true } && !renderingServiceInitiallySuspended)
        {
            renderingService.EndSuspend(false);
        }

        IsCompleted = true;
    }

    /// <summary>
    /// Resumes any paused model services. That is which were paused by this model transaction.
    /// </summary>
    public void Dispose()
    {
        // Disposed in every case, whether or not Complete ran.
        undoScope?.Dispose();
        undoScope = null;

        // Only an abandoned transaction needs to resume notifications here; Complete already
        // resumed them.
        if (!IsCompleted)
        {
            // State is checked so a worker that is already running is not resumed twice.
            if (changeNotificationService != null && changeNotificationService.State == NotificationWorkerState.Suspended)
            {
                changeNotificationService.Resume();
            }

            changeNotificationService = null;
        }

        // Ends rendering suspension if Complete did not, e.g. after an exception.
        if (renderingService is { IsSuspended: true } && !renderingServiceInitiallySuspended)
        {
            renderingService.EndSuspend();    
        }
        
        renderingService = null;
    }
}
