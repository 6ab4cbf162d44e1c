/*
 * Runs a frame code (member) check from a JNL command file. After a license check the commands are
 * read and validated, and a default member-check run is added if none is present.
 * MemberCheckJnlWorkflowBuilder then turns them into network nodes. A chain node counting all runs
 * is appended, and the nodes run in an AnalysisNetwork that stops once
 * MemberCheckAllRunsCompletedMessage arrives; a failed completion becomes an exception.
 * ExecuteAsync wraps this and turns any other error into ExceptionWithErrorCode -100, while the
 * analysis field lets GetWorkProgress report progress and Dispose release the network.
 */
using File = System.IO.File;
using System.Diagnostics;
using Sesam.Connector.Interfaces.exceptions;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.Directives;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Contracts;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.Jnl;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;
using NJsonSchema;
using Sesam.Connector.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
namespace MELVENIX.Sesam.Core.CLI.Commands.Uls
{
    public class FrameCodeCheckRun : PostProcessingRun, IProvideWorkProgressInfo
    {
        private readonly IDisplacementSourceFactory displacementSourceFactory;
        private readonly UlsAnalysisOptions executionOptions;

        /// <summary>
        /// Null until RunAnalysisNetwork creates it, and null again after Dispose; GetWorkProgress
        /// then reports WaitingToStart.
        /// </summary>
        private AnalysisNetwork? analysis;
        /// <summary>
        /// storeAllResultsToCache is true, so the store keeps the individual code check results rather
        /// than only the maximum.
        /// </summary>
        private readonly UlsResultStore results = new UlsResultStore(storeAllResultsToCache: true);

        public FrameCodeCheckRun(UlsAnalysisOptions executionOptions, IDisplacementSourceFactory displacementSourceFactory) : base(executionOptions)
        {
            this.executionOptions = executionOptions;
            this.displacementSourceFactory = displacementSourceFactory;
            // If executionOptions is null the cast yields null and verbose logging stays off.
            Logger.LogVerbose = ((PostProcessingAnalysisOptions)executionOptions)?.VerboseLogging ?? false;
        }

        public override void Dispose()
        {
            analysis?.Dispose();
            // Cleared so a later GetWorkProgress call reports WaitingToStart instead of reaching
            // the disposed network.
            analysis = null;
            CloseLogger();
            base.Dispose();
        }

        public override WorkProgressInfo GetWorkProgress()
        {
            return analysis?.GetWorkProgress() ?? new WorkProgressInfo { Status = WorkStatus.WaitingToStart };
        }

        public IEnumerable<UlsCodeCheckResult> GetCodeCheckResults()
        {
            return results.GetCodeCheckResults();
        }

        public async Task<int> ExecuteAsync(UlsAnalysisSpecification ulsAnalysisSpecification, CancellationToken ct)
        {
            var startTime = DateTime.Now;

            try
            {
                await Run(ulsAnalysisSpecification, ct);
            }
            catch (ExceptionWithErrorCode)
            {
                // Errors that already carry a code pass through unchanged so their code is kept.
                throw;
            }
            catch (Exception e)
            {
                var message = $"{DateTime.Now:T}\t {e.Message}.";
                Logger.LogError(message);
                // Any other failure is logged with a time stamp and rethrown with error code -100.
                throw new ExceptionWithErrorCode(e, -100, message);
            }

            // End time and duration are logged only when the run finishes without an exception;
            // the method then returns 0.
            var endTime = DateTime.Now;
            LogContent.LogEnd(endTime);
            Logger.WriteLine(FormattableString.Invariant($"Duration: {endTime - startTime:g}"));

            return 0;
        }

        private async Task Run(UlsAnalysisSpecification ulsAnalysisSpecification, CancellationToken ct)
        {
            CheckLicense("FrameCodeCheck");

            var ulsCommands = ReadJnlCommands(ulsAnalysisSpecification.UlsCommandFile);

            // A blank model file name gives the builder an empty path rather than a resolved one.
            var modelFilePath = string.IsNullOrWhiteSpace(ulsAnalysisSpecification.UlsModelFile)
                ? string.Empty
                : GetFilePath(ulsAnalysisSpecification.UlsModelFile);

            using (var workflowBuilder = new MemberCheckJnlWorkflowBuilder(WorkingDirectory, executionOptions.ResultOutputConfiguration, modelFilePath))
            {
                var memberCheckNodes = workflowBuilder.BuildWorkflow(ulsCommands).ToList();

                Logger.WriteLine($"[Diag] Built {memberCheckNodes.Count} MemberCheckGrpcNode(s); NumberOfMemberCheckRuns={workflowBuilder.NumberOfMemberCheckRuns}");

                // ReadJnlCommands always supplies a member-check Run directive, so zero nodes
                // means the builder produced none from the commands.
                if (memberCheckNodes.Count == 0)
                    throw new Exception($"No valid RUN MEMBER-CHECK command found in the JNL file {ulsAnalysisSpecification.UlsCommandFile}. Aborting execution...");

                var totalRuns = workflowBuilder.NumberOfMemberCheckRuns;
                // The chain node is given the run count and added last; its
                // MemberCheckAllRunsCompletedMessage is the message the termination node waits
                // for.
                memberCheckNodes.Add(new MemberCheckChainNode(totalRuns));

                await RunAnalysisNetwork(ct, memberCheckNodes, totalRuns);
            }
        }

        private IEnumerable<IExecutionAction> ReadJnlCommands(string ulsCommandFile)
        {
            var executionActions = new List<IExecutionAction>();

            // With no command file named, the list stays empty and only the default run below is
            // used.
            if (!string.IsNullOrEmpty(ulsCommandFile))
            {
                if (!File.Exists(GetFilePath(ulsCommandFile)))
                    throw new FileNotFoundException(
                        $"ULS command (JNL) file not found: {ulsCommandFile}. Verify the UlsCommandFile path in the input specification.",
                        ulsCommandFile);

                executionActions = LoadJnlCommands(ulsCommandFile).ToList();
                var validationResult = UlsJnlValidator.ValidateCommandSequence(executionActions);

                if (!validationResult.IsValid)
                {
                    LogJnlErrors(ulsCommandFile, validationResult);
                    throw new Exception($"Error in JNL file {ulsCommandFile}. Details can be found in the SCORE.MLG file.");
                }
            }

            // Guarantees at least one member-check run: when no Run holds a
            // MemberCheckRunDirective, a default named memberCheck is appended, also for a valid
            // JNL file that simply lacks such a run.
            if (!executionActions.Any(c => c is Run run && run.Directive is MemberCheckRunDirective))
                executionActions.Add(new Run(new MemberCheckRunDirective { RunName = "memberCheck", RunDescription = "Default frame code check run" }));

            return executionActions;
        }

        private async Task RunAnalysisNetwork(CancellationToken ct, List<IAnalysisNetworkNode> memberCheckNodes, int totalRuns)
        {
            analysis = new AnalysisNetwork(DegreeOfParallelism, ct);
            analysis.SetMessageQueueThrottling(200, 100);
            var timer = new Stopwatch();

            var terminationNode = AnalysisNetwork.TerminateWhen().Received<MemberCheckAllRunsCompletedMessage>();

            var networkNodes = new List<IAnalysisNetworkNode>();
            networkNodes.AddRange(memberCheckNodes);
            networkNodes.Add(terminationNode);

            // Order matters here: the network is defined first, then the single start message is
            // posted, then it is completed and awaited with a seven-day limit.
            await analysis.Define(networkNodes);

            Logger.WriteLine($"{DateTime.Now:T} Starting frame code check workflow execution.");
            timer.Start();
            await analysis.PostMessageAsync(new MemberCheckStartMessage());
            await analysis.CompleteAsync();
            // If the completion result is not an object array, completion is null and the failure
            // check below is skipped.
            var completion = await analysis.AwaitNetworkCompletionAsync(TimeSpan.FromDays(7)) as object[];
            analysis.Close();
            timer.Stop();
            Logger.WriteLine($"Post processing duration (sec):\t{timer.Elapsed.TotalSeconds:F0}");
            Logger.WriteLine($"{DateTime.Now:T} Ending frame code check workflow execution.");
            // Bytes are divided by 1,000,000, so 2,500,000,000 bytes is logged as 2500 MB.
            Logger.WriteLine($"Peak physical memory used: {Process.GetCurrentProcess().PeakWorkingSet64 / 1000000} MB");
            Logger.WriteLine($"Peak paged memory used: {Process.GetCurrentProcess().PeakPagedMemorySize64 / 1000000} MB");
            // The chain node's completion message tells whether every run succeeded; a failed run
            // fails the check with the chain's list of failures.
            if (completion?.OfType<MemberCheckAllRunsCompletedMessage>().FirstOrDefault() is { Success: false } failed)
                throw new Exception(failed.Message);
        }

    }
}
