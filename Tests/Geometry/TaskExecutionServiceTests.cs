using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore;
using Xunit;

namespace Tests.Geometry;

public class TaskExecutionServiceTests
{
    [Fact]
    public void ActionRunsOnTheProcessorsAndCompletesItsActivity()
    {
        var events = new EventAggregator();
        using var service = new TaskExecutionService(null, events, new ExceptionService(events)) { NumberOfProcessors = 1 };
        var context = new List<string>();
        var completed = new ManualResetEventSlim();

        var activity = service.ExecuteAction<List<string>>(this, (scope, c) => c.Add("ran"), context, _ => completed.Set());

        Assert.True(completed.Wait(TimeSpan.FromSeconds(20)));
        Assert.Equal(["ran"], context);
        Assert.Contains(activity, service.GetActivities());
    }
}
