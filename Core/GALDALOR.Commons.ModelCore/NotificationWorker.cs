/*
 * Processes queued targets one at a time on a single background task, started again on each Start
 * with a fresh queue and token. A request whose Enqueue returns false goes to invalidationAction
 * instead. Events coordinate the loop and its callers: notEmptyQueueEvent wakes the loop,
 * emptyQueueEvent releases WaitOnUpdate, processingEvent holds the loop while suspended, and
 * stopEvent marks its exit. After waking from an empty queue the loop pauses notificationDelay
 * milliseconds, and ProcessUpdates can instead drain the queue on the caller's thread.
 */
namespace GALDALOR.Commons.ModelCore;

public class NotificationWorker<T> : IDisposable where T : class, IMergeable<T>
{
    /// <summary>
    /// Never signalled; a timed wait on it is a plain timed block for Sleep. Being static in a
    /// generic type, one exists per closed type.
    /// </summary>
    private static readonly ManualResetEvent NeverSetEvent = new ManualResetEvent(false);

    private readonly ManualResetEvent emptyQueueEvent = new ManualResetEvent(true);
    private readonly ManualResetEvent notEmptyQueueEvent = new ManualResetEvent(false);
    private readonly ManualResetEvent processingEvent = new ManualResetEvent(true);

    private readonly ManualResetEvent stopEvent = new ManualResetEvent(true);

    private readonly Action<T, CancellationToken> notificationAction;
    private readonly Action<Exception>? exceptionCallback;
    private readonly Action<T>? invalidationAction;
    private int notificationDelay;
    private UniqueElementQueue<T> updateQueue;
    private Task updateTask;
    private CancellationTokenSource cancellationTokenSource;

    private NotificationWorkerState state;

    public NotificationWorker(Action<T, CancellationToken> notificationAction,
        Action<Exception>? exceptionCallback, Action<T>? invalidationAction = null, int notificationDelayMilliseconds = 0)
    {
        this.notificationAction = notificationAction;
        this.exceptionCallback = exceptionCallback;
        this.invalidationAction = invalidationAction;
        this.notificationDelay = notificationDelayMilliseconds;
        this.Start();
    }

    public int NotificationDelay
    {
        get { return notificationDelay; }
        set { notificationDelay = value; }
    }

    public NotificationWorkerState State => state;

    void IDisposable.Dispose()
    {
        this.Stop();
    }

    public void Start()
    {
        switch (state)
        {
            case NotificationWorkerState.Active:
                return;
            case NotificationWorkerState.Stopping:
                throw new InvalidOperationException("Unable to start the service while it is stopping");
            default:
                // A new queue per start means targets left from a stopped run are dropped.
                updateQueue = new UniqueElementQueue<T>();
                cancellationTokenSource = new CancellationTokenSource();
                state = NotificationWorkerState.Active;

                updateTask = Task.Run(ProcessNotifications);
                stopEvent.Reset();
                break;
        }
    }

    public void Stop()
    {
        // Only an Active worker is stopped; a Suspended or Inactive one returns at once.
        if (state != NotificationWorkerState.Active) return;

        lock (updateQueue)
        {
            state = NotificationWorkerState.Stopping;
            // Cancelling reaches an action already running, and setting notEmptyQueueEvent wakes a
            // loop blocked on an empty queue so it can see Stopping.
            cancellationTokenSource.Cancel();
            notEmptyQueueEvent.Set();
        }

        // Blocks until the loop has exited and set the state to Inactive.
        stopEvent.WaitOne();
    }

    public Task StopAsync()
    {
        Task task;
        lock (updateQueue)
        {
            if (state != NotificationWorkerState.Active)
            {
                // Not active: the returned task has no work and completes once started.
                task = new Task(() => { });
            }
            else
            {
                state = NotificationWorkerState.Stopping;
                cancellationTokenSource.Cancel();
                notEmptyQueueEvent.Set();

                task = new Task(() => stopEvent.WaitOne());
            }
        }
        
        // Both tasks are created unstarted and started only after the lock is released.
        task.Start();
        return task;
    }

    public void Suspend()
    {
        // Waits for the queue to drain first; from the worker's own task that wait returns at
        // once.
        WaitOnUpdate();

        lock (updateQueue)
        {
            state = NotificationWorkerState.Suspended;
            processingEvent.Reset();
        }
    }

    public void Resume()
    {
        lock (updateQueue)
        {
            if (state != NotificationWorkerState.Suspended) return;
            state = NotificationWorkerState.Active;
            processingEvent.Set();
        }
    }

    /// <summary>
    /// Wait until the notification queue is emptied.
    /// </summary>
    public bool WaitOnUpdate(int timeoutMilliseconds = -1)
    {
        // From the worker's own task, waiting would block the only thread that sets
        // emptyQueueEvent, so false is returned at once.
        if (this.updateTask != null && Task.CurrentId == this.updateTask.Id)
        {
            return false;
        }

        // emptyQueueEvent is set only by the background loop, so with the worker suspended or
        // stopped and targets queued this waits until the timeout; -1 waits without limit.
        return this.emptyQueueEvent.WaitOne(timeoutMilliseconds);
    }

    public void RequestNotification(T target)
    {
        lock (updateQueue)
        {
            // Reset before enqueueing so a concurrent WaitOnUpdate cannot pass on a stale empty
            // signal.
            this.emptyQueueEvent.Reset();
            if (!this.updateQueue.Enqueue(target))
            {
                // Enqueue returned false: the invalidation action gets the target just passed in.
                this.invalidationAction?.Invoke(target);
            }

            this.notEmptyQueueEvent.Set();
        }
    }

    public void RequestNotifications(IEnumerable<T> notificationTargets)
    {
        lock (updateQueue)
        {
            this.emptyQueueEvent.Reset();

            foreach (var target in notificationTargets)
            {
                if (!this.updateQueue.Enqueue(target))
                {
                    this.invalidationAction?.Invoke(target);
                }
            }

            this.notEmptyQueueEvent.Set();
        }
    }

    /// <summary>
    /// Drains the queue on the calling thread whatever the state, without touching emptyQueueEvent.
    /// </summary>
    public void ProcessUpdates()
    {
        do
        {
        } while (ProcessUpdate() != null);
    }

    // optimize waiting
    private static void Sleep(int millisecondsTimeout) => NotificationWorker<T>.NeverSetEvent.WaitOne(millisecondsTimeout);

    private T? ProcessUpdate()
    {
        T? nextTarget;
        lock (updateQueue)
        {
            // A null from Dequeue means the queue is empty.
            nextTarget = updateQueue.Dequeue();
            if (nextTarget == null)
            {
                return null;
            }
        }

        // Invoked outside the lock so new requests can be queued while a target is handled.
        TryInvoke(nextTarget);
        return nextTarget;
    }

    private void Invoke(T nextTarget) => this.notificationAction(nextTarget, this.cancellationTokenSource.Token);

    private void TryInvoke(T nextTarget)
    {
        try
        {
            Invoke(nextTarget);
        }
        catch (Exception e)
        {
            // Every exception is caught; with no callback it is dropped, otherwise wrapped with
            // the target's ToString.
            this.exceptionCallback?.Invoke(new InvalidOperationException("Exception from notification of target " + nextTarget, e));
        }
    }

    private void ProcessNotifications()
    {
        while (true)
        {
            T? nextTarget;
            lock (updateQueue)
            {
                // State is read under the queue lock, where Stop, StopAsync, Suspend and Resume
                // change it.
                if (state == NotificationWorkerState.Stopping)
                {
                    break;
                }
                else if (state == NotificationWorkerState.Suspended)
                {
                    continue;
                }

                nextTarget = updateQueue.Dequeue();
                if (nextTarget == null)
                {
                    // Flipped in the same lock requests use, so a request cannot be lost between
                    // Dequeue and the reset.
                    notEmptyQueueEvent.Reset();
                    emptyQueueEvent.Set();
                }
            }

            if (nextTarget != null)
            {
                TryInvoke(nextTarget);
            }

            // After a handled target notEmptyQueueEvent is still set, so this returns at once
            // unless processing is suspended.
            WaitOnQueue();
            if (nextTarget == null)
            {
                // With the service's 20 ms, requests arriving in this pause are queued before the
                // first is handled, and repeats of a queued target go to the invalidation action.
                if (notificationDelay > 0)
                {
                    NotificationWorker<T>.Sleep(notificationDelay);
                }
            }
        }

        // Reached once Stopping is seen; setting stopEvent releases Stop and StopAsync.
        state = NotificationWorkerState.Inactive;
        stopEvent.Set();
    }

    private void WaitOnQueue()
    {
        processingEvent.WaitOne();
        notEmptyQueueEvent.WaitOne();
    }
}
