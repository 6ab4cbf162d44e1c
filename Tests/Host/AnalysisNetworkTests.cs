/*
 * Runs an analysis network end to end. One test posts three integers through a function node and
 * an action node, then checks the collected strings and the final progress. Another checks the
 * completed-work fraction, and a third checks that a throwing node makes completion fail and later
 * posts be refused. The network tests follow the same call order: define the nodes, post,
 * complete, then await completion with a timeout.
 */
using System.Collections.Concurrent;
using MELVENIX.Sesam.Core.Workflow.Contracts;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;

namespace Tests.Host;

public class AnalysisNetworkTests
{
    [Fact]
    public async Task PostedMessagesFlowThroughTheNodesUntilCompletion()
    {
        // A concurrent bag because, with two degrees of parallelism, the action node may add from
        // several threads; a bag keeps no insertion order, hence the sort before comparing.
        var received = new ConcurrentBag<string>();
        using var network = new AnalysisNetwork(degreeOfParallelism: 2);
        Assert.Equal(WorkStatus.Unknown, network.GetWorkProgress().Status);

        // Each posted int i becomes "value {i * 10}", so 1, 2 and 3 give "value 10", "value 20"
        // and "value 30".
        await network.Define([new FunctionNode<int, string>(i => $"value {i * 10}"), new ActionNode<string>(received.Add)], autoTerminate: true);
        foreach (var i in new[] { 1, 2, 3 })
        {
            await network.PostMessageAsync(i);
        }
        await network.CompleteAsync();
        await network.AwaitNetworkCompletionAsync(TimeSpan.FromSeconds(30));

        Assert.Equal(new[] { "value 10", "value 20", "value 30" }, received.OrderBy(s => s));
        var progress = network.GetWorkProgress();
        Assert.Equal(WorkStatus.Completed, progress.Status);
        Assert.Equal(1, progress.Progress);
    }

    [Fact]
    public void TheCompletedWorkFractionIsTheShareOfAllWorkDone()
    {
        // The fraction is completed over completed plus remaining: 30 / (30 + 10) = 0.75, and with
        // no remaining work 40 / 40 = 1.
        Assert.Equal(0.75, new ExecutionEventArgs { CompletedWork = 30, RemainingWork = 10 }.GetCompletedWorkFraction());
        Assert.Equal(1, new ExecutionEventArgs { CompletedWork = 40 }.GetCompletedWorkFraction());
    }

    [Fact]
    public async Task AFailingNodeFailsTheNetworkAndItsCompletionThrows()
    {
        using var network = new AnalysisNetwork();
        await network.Define(new ActionNode<int>(_ => throw new InvalidOperationException("node failed")));
        await network.PostMessageAsync(1);
        await network.CompleteAsync();

        // The node's exception is expected wrapped in an AggregateException, and the failed
        // network must then refuse further posts.
        var error = await Assert.ThrowsAsync<AggregateException>(() => network.AwaitNetworkCompletionAsync(TimeSpan.FromSeconds(30)));
        Assert.Contains(error.InnerExceptions, e => e.Message.Contains("node failed"));
        await Assert.ThrowsAsync<InvalidOperationException>(() => network.PostMessageAsync(2));
    }
}
