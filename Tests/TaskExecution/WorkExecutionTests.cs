/*
 * Submits work to WorkExecutionService and checks the monitor it returns: result, status and
 * progress for sequential work, nested units, collection splitting, and failed runs. Add and Times
 * are one-line integer steps, so each expected result can be traced by hand.
 */
using MELVENIX.One.Compute.Core.FlowModel;
using MELVENIX.One.Compute.Core.Scheduling;
using OBBEBEX.One.Compute.WorkExecution;
using OBBEBEX.One.Compute.WorkExecution.ExecutionModel;
using Xunit;

namespace Tests.TaskExecution;

public class WorkExecutionTests
{
    private class Add(int amount) : ExecutableWorkBase<int, int>
    {
        protected override int Process(int input, IExecutionContext executionContext) => input + amount;
    }

    private class Times(int factor) : ExecutableWorkBase<int, int>
    {
        protected override int Process(int input, IExecutionContext executionContext) => input * factor;
    }

    private class Unknown : WorkItem
    {
    }

    [Fact]
    public async Task SubmittedSequentialWorkRunsThroughItsMonitorToCompleted()
    {
        // Input 3 passes through Add(1), then Times(2): (3 + 1) · 2 = 8.
        var work = new SequentialWork { WorkItems = { new Add(1), new WorkUnit(new Times(2)) } };
        var monitor = new WorkExecutionService().SubmitWork(work, 3);

        Assert.Equal(8, await monitor.ExecutionResult);
        Assert.Equal(WorkStatus.Completed, monitor.Status);
        Assert.Equal(8, monitor.Result);
        Assert.Equal(1.0, monitor.Progress);

        // A failing step (a split without a collection) stops the pipeline: the next step does not run on its input.
        var split = new SequentialWork { WorkItems = { new Add(1) }, DataFlowOptions = SequentialWork.ExecutableWorkDataFlowOptions.SplitCollection };
        // The split stage gets a plain integer instead of a collection, so the run fails; the
        // monitor reports Failed with a null result instead of throwing.
        var failing = new WorkExecutionService().SubmitWork(new SequentialWork { WorkItems = { split, new Times(2) } }, 3);
        Assert.Null(await failing.ExecutionResult);
        Assert.Equal(WorkStatus.Failed, failing.Status);

        // A unit whose work is another unit builds through both.
        Assert.Equal(6, await new WorkExecutionService().SubmitWork(new WorkUnit(new WorkUnit(new Times(2))), 3).ExecutionResult);
    }

    [Fact]
    public async Task SplitCollectionGivesEachItemItsElementAndUnknownWorkIsRefused()
    {
        var work = new SequentialWork
        {
            WorkItems = { new Add(1), new Times(10) },
            DataFlowOptions = SequentialWork.ExecutableWorkDataFlowOptions.SplitCollection,
        };

        // With SplitCollection the i-th item goes to the i-th step: 4 + 1 = 5 and 7 · 10 = 70,
        // returned as an object array.
        Assert.Equal(new object[] { 5, 70 }, (object[])await new WorkExecutionService().SubmitWork(work, new[] { 4, 7 }).ExecutionResult);

        // A single integer where a collection is expected makes the run fail rather than throw.
        var wrongInput = new WorkExecutionService().SubmitWork(work, 4);
        Assert.Null(await wrongInput.ExecutionResult);
        Assert.Equal(WorkStatus.Failed, wrongInput.Status);
        // A WorkItem type the service does not know is refused at submission with an exception.
        Assert.Throws<InvalidOperationException>(() => new WorkExecutionService().SubmitWork(new Unknown(), 1));
    }
}
