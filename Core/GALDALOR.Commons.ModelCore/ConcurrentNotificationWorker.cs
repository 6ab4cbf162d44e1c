/*
 * Runs a notification action for queued targets on pool threads. At most maxConcurrentTasks run at
 * once, and at most one runs per target hash code. A loop started by the constructor takes targets
 * from a UniqueElementQueue; a target whose hash is already running is requeued after 30 ms if
 * ShouldRequeue says so, and dropped otherwise. After the queue has been empty, the first item
 * waits firstItemDelay milliseconds. Stop cancels one token, which is shared by the loop, the
 * throttle and every action.
 */
namespace GALDALOR.Commons.ModelCore;

public class ConcurrentNotificationWorker<T> : IDisposable where T : class, IMessage<T>
{
    private readonly ManualResetEvent emptyQueueEvent = new ManualResetEvent(true);
    private readonly ManualResetEvent notEmptyQueueEvent = new ManualResetEvent(false);
    private readonly UniqueElementQueue<T> notificationsQueue = new UniqueElementQueue<T>();

    private readonly Task mainTask;
    private readonly CancellationTokenSource mainTaskCancellationToken;

    public const int DefaultNotificationDelayMilliseconds = 100;

    private readonly Action<T, CancellationToken> notificationAction;
    private readonly Action<Exception>? exceptionCallback;
    private readonly int firstItemDelay;

    private readonly SemaphoreSlim throttle;
    private readonly ThreadSafeHashSet<int> runningTasks = new();

    public ConcurrentNotificationWorker(Action<T, CancellationToken> notificationAction,
        Action<Exception>? exceptionCallback, int notificationDelayMilliseconds = DefaultNotificationDelayMilliseconds,
        int? maxConcurrentTasks = null)
    {
        // A null maxConcurrentTasks passes the check and falls back to the processor count; zero
        // or a negative value throws.
        if (maxConcurrentTasks < 1) throw new ArgumentOutOfRangeException(nameof(maxConcurrentTasks), "The maximum number of concurrent tasks must greater than 1.");
        var concurrentTasks = maxConcurrentTasks ?? Environment.ProcessorCount;
        
        this.notificationAction = notificationAction;
        this.exceptionCallback = exceptionCallback;
        this.firstItemDelay = notificationDelayMilliseconds;

        this.mainTaskCancellationToken = new CancellationTokenSource();
        this.throttle = new SemaphoreSlim(concurrentTasks);
        this.mainTask = Task.Run(this.ProcessNotifications, this.mainTaskCancellationToken.Token);
    }

    public void RequestNotification(T target)
    {
        lock (notificationsQueue)
        {
            // The events change under the queue lock, pairing with the loop, which flips both
            // under the same lock when it finds the queue empty.
            this.emptyQueueEvent.Reset();
            this.notificationsQueue.Enqueue(target);
            this.notEmptyQueueEvent.Set();
        }
    }

    public void RequestNotification(IEnumerable<T> targets)
    {
        lock (notificationsQueue)
        {
            this.emptyQueueEvent.Reset();

            foreach (var target in targets)
            {
                this.notificationsQueue.Enqueue(target);
            }

            this.notEmptyQueueEvent.Set();
        }
    }

    public void Stop()
    {
        this.mainTaskCancellationToken.Cancel();
        try
        {
            // The loop ends as cancelled when a Task.Delay sees the token; that arrives as an
            // AggregateException of OperationCanceledException, which is swallowed here.
            this.mainTask?.Wait();
        }
        catch (AggregateException e) when (e.InnerExceptions.All(x => x is OperationCanceledException))
        {
        }
    }

    private async Task ProcessNotifications()
    {
        var isFirstItem = true;

        while (true)
        {
            if (mainTaskCancellationToken.Token.IsCancellationRequested) break;
            T target;

            var success = false;
            lock (notificationsQueue)
            {
                success = notificationsQueue.Any();
                if (success)
                {
                    target = notificationsQueue.Dequeue();
                }
                else
                {
                    // Flipped inside the lock so a request cannot set notEmptyQueueEvent between
                    // the check and the reset; isFirstItem arms the delay for the next item.
                    this.notEmptyQueueEvent.Reset();
                    this.emptyQueueEvent.Set();
                    target = default(T);
                    isFirstItem = true;
                }
            }

            if (!success)
            {
                WaitOnQueue();
            }
            else
            {
                // Two distinct targets with the same hash code count as the same running target.
                var targetHash = target.GetHashCode();

                if (runningTasks.Contains(targetHash))
                {
                    if (target.ShouldRequeue())
                    {
                        await Task.Delay(30, mainTaskCancellationToken.Token);
                        RequestNotification(new []{ target });
                    }
                }
                else
                {
                    if (isFirstItem && firstItemDelay > 0)
                    {
                        await Task.Delay(firstItemDelay, mainTaskCancellationToken.Token);
                        isFirstItem = false;
                    }

                    // ProcessTargetAsync is not awaited, so the loop keeps dequeuing; the
                    // semaphore wait happens inside it, not in the loop.
                    if (runningTasks.Add(targetHash)) ProcessTargetAsync(target, targetHash);
                    target = default;
                }
            }
        }
    }

    private void WaitOnQueue()
    {
        WaitHandle.WaitAny(new[] { this.notEmptyQueueEvent, this.mainTaskCancellationToken.Token.WaitHandle });
    }

    private async Task ProcessTargetAsync(T target, int targetHash)
    {
        try
        {
            // Both the throttle wait and the action observe the shared token; cancellation exits
            // quietly, and other exceptions reach the callback wrapped with the target's hash.
            await throttle.WaitAsync(mainTaskCancellationToken.Token);
            await Task.Run(() =>
            {
                this.notificationAction(target, mainTaskCancellationToken.Token);
            }, mainTaskCancellationToken.Token);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            this.exceptionCallback?.Invoke(new InvalidOperationException(
                $"Exception from notification of target {targetHash}", e));
        }
        finally
        {
            throttle.Release();
            // Clearing the hash lets the same target run again.
            runningTasks.Remove(targetHash);
        }
    }

    void IDisposable.Dispose()
    {
        this.Stop();
    }
}
