/*
 * Coalesces bursts of Trigger calls into one callback run by a DispatcherTimer. Each trigger
 * restarts the delay, and a burst lasting maxDelayMs forces a run. Triggers within
 * throttleIntervalMs of the last run are dropped. Trigger, Cancel and the timer tick share the
 * pending count, burst start and last run time under lockObject.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public class Debouncer
{
    private readonly int maxDelayMs;
    private readonly DispatcherTimer timer;
    private readonly Action callback;
    private readonly int throttleInterval;
    private DateTime? lastInvokeTime;
    private ulong pendingInvocations;
    private DateTime firstPendingTime;
    private readonly Lock lockObject = new();

    public Debouncer(
        Action callback,
        int delayMs,
        int maxDelayMs = 1_000,
        int throttleIntervalMs = 0,
        Dispatcher dispatcher = null,
        DispatcherPriority priority = DispatcherPriority.Normal)
    {
        this.callback = callback ?? throw new ArgumentNullException(nameof(callback));
        this.maxDelayMs = maxDelayMs;
        this.throttleInterval = throttleIntervalMs;

        dispatcher ??= Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        // Fixed at construction. Without an Application, Trigger runs the callback at once instead
        // of using the timer.
        IsDispatcherRunning = IsDispatcherMessageLoopRunning();
        timer = new DispatcherTimer(priority, dispatcher)
        {
            Interval = TimeSpan.FromMilliseconds(delayMs)
        };
        timer.Tick += OnTimerTick;
    }

    public void Trigger()
    {
        using var _ = lockObject.EnterScope();

        // With throttleIntervalMs 200 and a run 150 ms ago, the call is dropped without being
        // counted as pending.
        if (throttleInterval > 0 &&
            lastInvokeTime.HasValue &&
            (DateTime.Now - lastInvokeTime.Value).TotalMilliseconds < throttleInterval)
        {
            return;
        }

        if (pendingInvocations == 0)
        {
            firstPendingTime = DateTime.Now;
        }
        pendingInvocations++;

        if (!IsDispatcherRunning)
        {
            // No message loop running (e.g., during tests)
            // Execute immediately
            ExecuteCallback();
            return;
        }

        // Stop and restart the timer
        timer.Stop();
        timer.Start();

        // Force execution if we've been waiting too long
        if (pendingInvocations > 1 &&
            maxDelayMs > 0 &&
            (DateTime.Now - firstPendingTime).TotalMilliseconds >= maxDelayMs)
        {
            // With delayMs 300, maxDelayMs 1000 and triggers every 100 ms, the timer never ticks.
            // The trigger arriving 1000 ms after the burst began therefore runs the callback here.
            ExecuteCallback();
        }
    }

    public void ForceExecute()
    {
        ExecuteCallback();
    }

    public void Cancel()
    {
        using var _ = lockObject.EnterScope();
        timer.Stop();
        pendingInvocations = 0;
    }

    public bool IsDispatcherRunning { get; }

    private void OnTimerTick(object sender, EventArgs e)
    {
        ExecuteCallback();
    }

    private void ExecuteCallback()
    {
        using var _ = lockObject.EnterScope();

        timer.Stop();

        // Makes a tick after Cancel or after an earlier run a no-op.
        if (pendingInvocations <= 0)
        {
            return;
        }

        pendingInvocations = 0;
        // Recorded before the callback runs, so the throttle check in Trigger measures from this
        // run.
        lastInvokeTime = DateTime.Now;
        callback();
    }

    private static bool IsDispatcherMessageLoopRunning()
    {
        // Check if a dispatcher is running a message loop
        if (Application.Current != null)
            return true;
        return false;
    }
}
