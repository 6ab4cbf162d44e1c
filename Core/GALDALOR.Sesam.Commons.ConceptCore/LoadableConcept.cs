/*
 * Runs a cancelable load of a concept, either on the calling thread (Load) or through the
 * background worker service (LoadAsync), and publishes progress, message and state as
 * change-notified properties. Both paths first cancel and wait for any running load, then call
 * PrepareLoading, then honor a pending cancel request, and only then call the subclass's LoadCore
 * with a token. The outcome goes to LoadingCompleted, LoadingCanceled or LoadingFaulted. Their
 * base versions finish through SetLoadingState, which disposes the token source and signals the
 * completion event that WaitForLoadingToComplete and CancelLoad block on.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

using System;
using System.ComponentModel;
using System.Threading;
using System.Xml.Serialization;

using ApplicationCore;

public abstract class LoadableConcept : Concept, ILoadableConcept
{
    /// <summary>
    /// Starts signaled, so WaitForLoadingToComplete returns at once when no load has run; it is
    /// reset when a load starts and set again by SetLoadingState.
    /// </summary>
    private readonly ManualResetEvent loadingCompleteEvent = new(true);
    private bool isReloading;
    private string loadingMessage;
    private double loadingProgress;
    private LoadingState loadingState;
    private CancellationTokenSource tokenSource;
    /// <summary>
    /// Set by CancelLoad while no final state has been reached; consumed by CheckEarlyCancellation
    /// or by LoadAsync after queuing, and cleared by SetLoadingState.
    /// </summary>
    private bool cancelRequested;

    protected LoadableConcept()
    {
    }

    protected LoadableConcept(CompositeConcept parent, string name)
        : base(parent, name)
    {
    }

    [Browsable(false)]
    public string LoadingMessage
    {
        get => loadingMessage;
        set
        {
            if (Equals(loadingMessage, value))
            {
                return;
            }

            loadingMessage = value;
            RaisePropertyChanged ( nameof(LoadingMessage) );
        }
    }

    [Browsable(false)]
    [XmlIgnore]
    public double LoadingProgress
    {
        get => loadingProgress;
        set
        {
            if (Equals(loadingProgress, value))
            {
                return;
            }

            loadingProgress = value;
            RaisePropertyChanged ( nameof(LoadingProgress) );
        }
    }

    [Browsable(false)]
    [XmlIgnore]
    public LoadingState LoadingState
    {
        get => loadingState;
        set
        {
            if (Equals(loadingState, value))
            {
                return;
            }

            loadingState = value;
            RaisePropertyChanged ( nameof(LoadingState) );
        }
    }

    protected bool IsReloading => isReloading;

    /// <summary>
    /// Cancels any ongoing load operation.
    /// </summary>
    public void CancelLoad()
    {
        // Any non-final state, including one where no load has begun yet, records the request so
        // that the next Load or LoadAsync stops before running LoadCore.
        if (LoadingState is not (LoadingState.Loaded or LoadingState.LoadFailed or LoadingState.LoadCanceled))
        {
            cancelRequested = true;
        }

        // Only a live, not-yet-canceled token is canceled; the call then blocks until an outcome
        // handler signals the completion event.
        if (tokenSource is {IsCancellationRequested: false})
        {
            tokenSource.Cancel();
            WaitForLoadingToComplete();
        }
    }

    public bool IsLoaded() => LoadingState == LoadingState.Loaded;

    public bool IsLoading() => LoadingState == LoadingState.Loading;

    /// <summary>
    /// Loads/Calculates the concept synchronously. Normally you should use LoadAsync to offload the operation to a different thread.
    /// </summary>
    public void Load()
    {
        if (!AreServicesInitialized())
        {
            return;
        }

        // Waits for the previous load to finish before this one replaces the token source.
        CancelPreviousLoad();

        if (!PrepareLoading())
        {
            return;
        }

        if (CheckEarlyCancellation())
        {
            return;
        }

        try
        {
            DisposeAndCreateNewToken();

            LoadingProgress = 0;
            LoadingMessage = null;
            LoadingState = LoadingState.Loading;

            // Reset just before LoadCore so that waiters block until one of the outcome handlers
            // runs.
            loadingCompleteEvent.Reset();
            var ret = LoadCore(tokenSource.Token);
            LoadingCompleted(ret);
        }
        catch (OperationCanceledException) when (tokenSource is {IsCancellationRequested: true})
        {
            LoadingCanceled();
        }
        catch (Exception e)
        {
            LoadingFaulted ( e );
        }
    }

    /// <summary>
    /// Loads/Calculates the concept asynchronously. The calling thread will not be blocked.
    /// </summary>
    public void LoadAsync()
    {
        if (!AreServicesInitialized())
        {
            return;
        }

        CancelPreviousLoad();

        if (!PrepareLoading())
        {
            return;
        }

        if (CheckEarlyCancellation())
        {
            return;
        }

        var service = BackgroundWorkerService;

        if (service == null)
        {
            return;
        }

        // The background service hands back the token source for the queued work, so the old one
        // is only disposed here, not replaced by a new instance.
        tokenSource?.Dispose();

        LoadingProgress = 0;
        LoadingMessage = null;
        LoadingState = LoadingState.Loading;

        loadingCompleteEvent.Reset();
        tokenSource = service.Enqueue<object>(LoadCore, LoadingCompleted, LoadingCanceled, LoadingFaulted);

        // Applies a cancel request that is still pending after queuing to the token source just
        // returned.
        if (cancelRequested && tokenSource != null)
        {
            tokenSource.Cancel();
        }
    }

    public void WaitForLoadingToComplete() => loadingCompleteEvent.WaitOne();

    /// <summary>
    /// IsReloading is true only while Load runs, so PrepareLoading and LoadCore can tell a reload
    /// from a first load; the finally block clears it even if Load throws.
    /// </summary>
    public virtual void Reload()
    {
        isReloading = true;
        try
        {
            Load();
        }
        finally
        {
            isReloading = false;
        }
    }

    /// <summary>
    /// The flag is set only while LoadAsync runs on the calling thread, which includes
    /// PrepareLoading.
    /// </summary>
    public virtual void ReloadAsync()
    {
        isReloading = true;
        try
        {
            LoadAsync();
        }
        finally
        {
            isReloading = false;
        }
    }

    public abstract bool CanReload();

    public override void OnClosing()
    {
        base.OnClosing();

        if (LoadingState == LoadingState.Loading)
        {
            CancelLoad();
        }
    }

    /// <summary>
    /// A running load is canceled, and waited for, before the base detach logic runs.
    /// </summary>
    protected override void OnDetachedOverride(IWorkspaceObject oldParent)
    {
        if (LoadingState == LoadingState.Loading)
        {
            CancelLoad();
        }

        base.OnDetachedOverride(oldParent);
    }

    /// <summary>
    /// Prepares loading by setting any given options.
    /// </summary>
    protected abstract bool PrepareLoading();

    protected abstract object LoadCore(CancellationToken token);

    protected virtual void LoadingCanceled()
    {
        this.TraceLocalizedLine(LocalizationKeys.LoadingCanceled, Name);
        SetLoadingState(LoadingState.LoadCanceled);
    }

    protected virtual void LoadingCompleted(object result) => SetLoadingState(LoadingState.Loaded);

    protected virtual void LoadingFaulted(Exception e)
    {
        this.TraceLocalizedLine(LocalizationKeys.LoadingFaulted, Name, e.Message);
        SetLoadingState(LoadingState.LoadFailed);
    }

    /// <summary>
    /// State is set before the event is signaled, so a thread released by WaitForLoadingToComplete
    /// sees the final state.
    /// </summary>
    private void SetLoadingState(LoadingState finalLoadingState)
    {
        LoadingState = finalLoadingState;
        LoadingProgress = 0;
        LoadingMessage = null;
        tokenSource?.Dispose();
        tokenSource = null;
        loadingCompleteEvent.Set();
        cancelRequested = false;
    }

    private void CancelPreviousLoad()
    {
        if (tokenSource is {IsCancellationRequested: false})
        {
            tokenSource.Cancel();
            WaitForLoadingToComplete();
        }
    }

    /// <summary>
    /// Consumes a pending cancel request by marking the concept canceled and returning true, so the
    /// caller returns without loading.
    /// </summary>
    private bool CheckEarlyCancellation()
    {
        if (cancelRequested)
        {
            cancelRequested = false;
            LoadingState = LoadingState.LoadCanceled;
            return true;
        }

        return false;
    }

    private void DisposeAndCreateNewToken()
    {
        tokenSource?.Dispose();
        tokenSource = new CancellationTokenSource();
    }

    private enum LocalizationKeys
    {
        LoadingCanceled,
        LoadingFaulted
    }
}
