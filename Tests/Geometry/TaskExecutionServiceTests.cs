using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore;
using Xunit;

namespace Tests.Geometry;

/// <summary>
/// Tests in one xUnit collection run one after another, so these never use the task processors at
/// the same time.
/// </summary>
[Collection("TaskProcessor")]
public class TaskExecutionServiceTests : IDisposable
{
    // The service ends its processors without waiting; the next test starts them afresh.
    public void Dispose() => OBBEBEX.One.TaskExecution.TaskProcessor.TerminateAsync(false).Wait();

    [Fact]
    public void ActionRunsOnTheProcessorsAndCompletesItsActivity()
    {
        var events = new EventAggregator();
        using var service = new TaskExecutionService(null, events, new ExceptionService(events)) { NumberOfProcessors = 1 };
        var context = new List<string>();
        var completed = new ManualResetEventSlim();

        // The context list is handed to the action, so "ran" in it shows the action received that
        // very object.
        var activity = service.ExecuteAction<List<string>>(this, (scope, c) => c.Add("ran"), context, _ => completed.Set());

        // Wait returns false after 20 seconds without the callback, which fails the test instead
        // of hanging it.
        Assert.True(completed.Wait(TimeSpan.FromSeconds(20)));
        Assert.Equal(["ran"], context);
        Assert.Contains(activity, service.GetActivities());
    }

    [Fact]
    public void FailingActionFaultsItsActivityAndCallsTheFaultedAction()
    {
        var events = new EventAggregator();
        using var service = new TaskExecutionService(null, events, new ExceptionService(events)) { NumberOfProcessors = 1 };
        FaultedEventArgs fault = null;
        var faulted = new ManualResetEventSlim();

        var activity = service.ExecuteAction<List<string>>(this, (scope, c) => throw new InvalidDataException("no model"), [],
            faultedAction: e => { fault = e; faulted.Set(); });

        Assert.True(faulted.Wait(TimeSpan.FromSeconds(20)));
        // GetBaseException reaches the innermost exception, so the check holds whether or not the
        // service wraps the thrown one.
        Assert.Equal("no model", fault.Exception.GetBaseException().Message);
        Assert.Equal((ActivityStatus.Faulted, "no model"), (activity.Status, activity.Message));
    }

    [Fact]
    public async Task AbortOfTheRunningActivitiesCanBeAwaitedAndPassesOnAFailedAbort()
    {
        var service = System.Reflection.DispatchProxy.Create<ITaskExecutionService, RunningActivities>();

        // The Task is kept before it is awaited, so the failure has to come through the task and
        // not from the call itself.
        Task abort = service.AbortRunningActivitiesAsync();

        Assert.Equal("no connection", (await Assert.ThrowsAsync<InvalidOperationException>(() => abort)).Message);
    }

    /// <summary>A task execution service with one executing activity whose abort fails.</summary>
    public class RunningActivities : System.Reflection.DispatchProxy
    {
        /// <summary>
        /// Only GetActivities gets an answer, an array of one activity proxy; every other member
        /// returns null.
        /// </summary>
        protected override object Invoke(System.Reflection.MethodInfo targetMethod, object[] args) =>
            targetMethod.Name == "GetActivities" ? new[] { Create<IActivity, FailingAbort>() } : null;
    }

    public class FailingAbort : System.Reflection.DispatchProxy
    {
        /// <summary>
        /// Status reads as Executing so the activity counts as running; any other member, the abort
        /// among them, throws "no connection".
        /// </summary>
        protected override object Invoke(System.Reflection.MethodInfo targetMethod, object[] args) =>
            targetMethod.Name == "get_Status" ? ActivityStatus.Executing : throw new InvalidOperationException("no connection");
    }
}
