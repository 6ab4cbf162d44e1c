using System.Collections.Concurrent;
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;

namespace Tests.Verbs;

/// <summary>
/// `uls frameCodeCheck` behind its licence check: the member-check runs that FrameCodeCheckRun builds
/// from the JNL commands call the member-check tool (its stand-in, found through
/// SESAM_CODECHECKTOOL_PATH) over gRPC, one run after the other.
/// </summary>
public class FrameCodeCheckTests
{
    [Fact]
    public async Task MemberCheckRunsCallTheToolInTurnAndReportItsAnswers()
    {
        var folder = Directory.CreateTempSubdirectory("frame-code-check-").FullName;
        var sinFile = Path.Combine(folder, "R1.SIN");
        // R1.SIN exists even though it is empty. R2 is given without an extension and has no file,
        // and the message later names it R2.SIN.
        System.IO.File.WriteAllText(sinFile, "");
        var testBin = new DirectoryInfo(AppContext.BaseDirectory);
        // Four levels above the test binaries, the tool's stub folder reuses the test's last two
        // bin folder names. The variable is set for the whole process.
        Environment.SetEnvironmentVariable("SESAM_CODECHECKTOOL_PATH", Path.Combine(testBin.Parent!.Parent!.Parent!.Parent!.FullName,
            "stubs", "CodeCheckTool", "bin", testBin.Parent.Name, testBin.Name, "CodeCheckTool"));

        var commands = new List<IExecutionAction>
        {
            new Run(new MemberCheckRunDirective { RunName = "present", SinFilePath = sinFile }),
            new Run(new MemberCheckRunDirective { RunName = "missing", SinFilePath = Path.Combine(folder, "R2") })
        };
        var completed = new ConcurrentBag<MemberCheckAllRunsCompletedMessage>();
        using (var builder = new MemberCheckJnlWorkflowBuilder(folder, new ResultOutputConfiguration()))
        {
            var nodes = builder.BuildWorkflow(commands).ToList();
            // Told how many runs to chain, here 2, so it knows when all have finished.
            nodes.Add(new MemberCheckChainNode(builder.NumberOfMemberCheckRuns));
            nodes.Add(new ActionNode<MemberCheckAllRunsCompletedMessage>(completed.Add));
            nodes.Add(AnalysisNetwork.TerminateWhen().Received<MemberCheckAllRunsCompletedMessage>());

            using var network = new AnalysisNetwork(1);
            await network.Define(nodes);
            await network.PostMessageAsync(new MemberCheckStartMessage());
            await network.CompleteAsync();
            await network.AwaitNetworkCompletionAsync(TimeSpan.FromSeconds(60));
        }

        var result = Assert.Single(completed);
        // One failed run makes the combined result a failure.
        Assert.False(result.Success);
        Assert.Contains("1 of 2 member check run(s) failed", result.Message);
        Assert.Contains("R2.SIN", result.Message);
    }
}
