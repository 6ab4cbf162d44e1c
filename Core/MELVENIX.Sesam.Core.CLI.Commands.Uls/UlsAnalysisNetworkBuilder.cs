using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace MELVENIX.Sesam.Core.CLI.Commands.Uls;

/// <summary>
/// Builds the ULS analysis network topology for a given <see cref="UlsNetworkContext"/>.
/// Declares all synchronisation nodes and the termination node, populates <see cref="UlsResultStore"/>
/// via declarative callbacks, and returns the complete ordered list of network nodes.
/// </summary>
internal sealed class UlsAnalysisNetworkBuilder
{
	private readonly UlsResultStore results;

	/// <param name="results">
	/// Shared result store. Callbacks fire within the network thread and write directly to this
	/// instance - no subscription exception risk because the same reference is passed to
	/// <see cref="UlsFrameCodeCheckCommand"/> for reporting.
	/// </param>
	public UlsAnalysisNetworkBuilder(UlsResultStore results) =>
		this.results = results ?? throw new ArgumentNullException(nameof(results));

	/// <summary>
	/// Constructs all network nodes and returns the ordered list ready to be passed
	/// to <c>AnalysisNetwork.Define</c>.
	/// The caller still owns building the Sestra workflow via <see cref="WorkflowBuilders.UlsWorkflowBuilder"/>
	/// and supplies the resulting nodes through <see cref="UlsNetworkContext.WorkflowNodes"/>.
	/// </summary>
	/// <param name="ctx">
	/// Context containing displacement-handling node, workflow nodes, and counts that
	/// <c>AnalysisNetwork</c> cannot derive from its own API.
	/// </param>
	/// <param name="onSestraCompleted">
	/// Callback wired to <see cref="UlsRun.OnSestraCompleted"/>. Fires when Sestra finishes
	/// and signals that no further displacement results will be produced.
	/// </param>
	public IReadOnlyList<IAnalysisNetworkNode> Build(
		UlsNetworkContext ctx,
		Action<TimeSeriesCompletedMessage>? onSestraCompleted)
	{
		if (ctx is null)
			throw new ArgumentNullException(nameof(ctx));

		var sestraCompletedNode = new ActionNode<TimeSeriesCompletedMessage>(onSestraCompleted);

		// Reconstruction workflows must also see ReconstructionCompletedMessage before the network
		// may stop.
		var terminationNode = ctx.IsReconstructionWorkflow
			? AnalysisNetwork.TerminateWhen()
				.Received<UlsTerminateMessage>()
				.Received<ReconstructionCompletedMessage>()
			: AnalysisNetwork.TerminateWhen().Received<UlsTerminateMessage>();

		int expectedNumberOfStoredResults = 0;

		var bucklingRunsCompletedJoin = new JoinNode<BucklingResultOutputCompletedMessage,
		BucklingResultsAggregatedMessage,
		BucklingRunsCompletedMessage>(
			(_, _) =>
			{
				return new BucklingRunsCompletedMessage();
			},
			ctx.NumberOfBucklingRuns, // Wait for this many BucklingResultOutputCompletedMessage instances (one per buckling run)
			ctx.NumberOfBucklingRuns, // Wait for this many BucklingResultsAggregatedMessage instances (one per buckling run)
			message =>
			{
				// Each aggregated buckling message adds result cases times capacity models, so 4
				// cases and 3 models add 12 expected stored results. Interlocked is used because
				// messages can arrive on several threads.
				Interlocked.Add(ref expectedNumberOfStoredResults, message.NumberOfResultCasesProcessed * message.NumberOfCapacityModelsProcessed);
			});

		// Termination needs the single buckling-completed message plus one yield message per yield
		// run. Stored results are awaited first so none are lost when the network stops.
		var yieldAndBucklingRunsCompletedJoin = new JoinNode<BucklingRunsCompletedMessage, YieldResultOutputCompletedMessage, UlsTerminateMessage>(
			(_, _) =>
			{
				return new UlsTerminateMessage();
			},
			1,  // Wait for the single BucklingRunsCompletedMessage
			ctx.NumberOfYieldRuns, // Wait for this many YieldResultOutputCompletedMessage instances (one per yield run)
			_ =>
			{
				// Volatile.Read sees the latest total added by the buckling join callbacks.
				WaitUntilAllResultCasesStored(Volatile.Read(in expectedNumberOfStoredResults));
			},
			output =>
			{
				// Indexing by RunId overwrites any earlier entry for the same run instead of
				// adding a duplicate.
				results.YieldMaxResults[output.RunId] = output.MaxElementYieldResults;
				results.YieldResultCases[output.RunId] = output.ResultCasesProcessed;
			});

		var codeCheckNode = new ActionNode<UlsCodeCheckResult>(results.StoreCodeCheckResult);

		var allNodes = new List<IAnalysisNetworkNode>
		{
			ctx.DisplacementHandlingNode,
			sestraCompletedNode,
			codeCheckNode,
			bucklingRunsCompletedJoin,
			yieldAndBucklingRunsCompletedJoin,
			terminationNode
		};

		allNodes.AddRange(ctx.WorkflowNodes);
		return allNodes;
	}

	/// <summary>
	/// Blocks yield computation until the result store has recorded at least
	/// <paramref name="expectedNumberOfResults"/> buckling result case entries.
	/// <para>
	/// Called from within the <c>BucklingRunsCompletedMessage</c> callback.
	/// At that point all <c>UlsBucklingCheckResult</c> messages are guaranteed to have been
	/// dispatched through the network (the join received all expected completion messages),
	/// but NetFabric pipe channels are lock-free and multi-threaded, so store-write callbacks
	/// (which fire on their own tasks) may still be in-flight.
	/// </para>
	/// </summary>
	private void WaitUntilAllResultCasesStored(int expectedNumberOfResults)
	{
		// With no buckling results expected, there is nothing to wait for.
		if (expectedNumberOfResults <= 0)
		{
			return;
		}

		var checkInterval = TimeSpan.FromMilliseconds(10);
		// The timeout restarts whenever the count grows, so only 30 seconds without progress ends
		// the wait.
		var timeout = TimeSpan.FromSeconds(30);   // should be orders of magnitude larger than any realistic storing latency
		var stopwatch = Stopwatch.StartNew();
		int lastCount = -1;

		while (true)
		{
			int actual = results.GetNumberOfUlsCheckResultsFlattenedPerRun().Sum();

			if (actual >= expectedNumberOfResults)
			{
				return;
			}

			if (actual != lastCount)
			{
				lastCount = actual;
				stopwatch.Restart();
			}
			else if (stopwatch.Elapsed > timeout)
			{
				// On timeout it logs and returns rather than throwing, so termination goes ahead
				// with a partial store.
				Logger.LogError($"Timed out waiting for ULS result store to reach {expectedNumberOfResults} result cases; " +
					$"only {actual} were stored. Proceeding with termination.");
				return;
			}

			Thread.Sleep(checkInterval);
		}
	}
}
