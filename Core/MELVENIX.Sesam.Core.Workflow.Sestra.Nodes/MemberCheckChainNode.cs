namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading;
    using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
    using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
    using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;
    using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
    using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.File;

    /// <summary>
    /// Orchestrates sequential execution of <see cref="MemberCheckGrpcNode"/> instances.
    /// The collector publishes <see cref="MemberCheckContinueMessage"/> (RunIndex++) after each run,
    /// and publishes <see cref="MemberCheckAllRunsCompletedMessage"/> when RunIndex reaches TotalRuns.
    /// </summary>
    public class MemberCheckChainNode : AnalysisNetworkNode
    {
        private readonly int totalRuns;
        /// <summary>
        /// Failures may be reported from several threads, so both the collection and the flags are
        /// thread-safe.
        /// </summary>
        private readonly ConcurrentBag<string> failureMessages = new();
        /// <summary>
        /// Set to 1 once any run fails and never reset, so one failure makes the whole chain fail.
        /// </summary>
        private int anyFailed;
        /// <summary>
        /// Guards against publishing the all-runs-completed message more than once if the last run
        /// reports twice.
        /// </summary>
        private int completionPublished;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberCheckChainNode"/> class.
        /// </summary>
        /// <param name="totalRuns">Total number of member check runs in the JNL.</param>
        public MemberCheckChainNode(int totalRuns) : base(throttleMessagesFromThisNode: false)
        {
            // A chain without runs would never receive a completion, so zero or fewer runs is
            // rejected.
            if (totalRuns <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(totalRuns), "Total runs must be greater than zero.");
            }

            this.totalRuns = totalRuns;

            this.DefineAction<MemberCheckGrpcCompletedMessage>(msg =>
            {
                if (!msg.Success)
                {
                    Interlocked.Exchange(ref this.anyFailed, 1);
                    // Run numbers in the text are one-based, so the first run shows as "run 1/N".
                    this.failureMessages.Add($"run {msg.RunIndex + 1}/{this.totalRuns}: {msg.Message}");
                }

                // A failed run still triggers the next one; the chain continues to the end and
                // reports all failures together.
                var nextRunIndex = msg.RunIndex + 1;

                if (nextRunIndex < this.totalRuns)
                {
                    this.PublishAsync(new MemberCheckContinueMessage { RunIndex = nextRunIndex }).GetAwaiter().GetResult();
                    return;
                }

                // Only the first caller that reaches the end publishes the completion message.
                if (Interlocked.CompareExchange(ref this.completionPublished, 1, 0) != 0)
                {
                    return;
                }

                var success = Volatile.Read(ref this.anyFailed) == 0;
                var message = success
                    ? $"All {this.totalRuns} member check run(s) completed successfully."
                    : $"{this.failureMessages.Count} of {this.totalRuns} member check run(s) failed: " + string.Join("; ", this.failureMessages);

                this.PublishAsync(new MemberCheckAllRunsCompletedMessage
                {
                    Success = success,
                    Message = message
                }).GetAwaiter().GetResult();
            });
        }
    }

    /// <summary>
    /// Signals the chain node to start member check run at <see cref="RunIndex"/>.
    /// </summary>
    public class MemberCheckContinueMessage
    {
        /// <summary>
        /// Gets or sets the zero-based run index.
        /// </summary>
        public int RunIndex { get; set; }
    }

    /// <summary>
    /// Signals that all member check runs are completed.
    /// </summary>
    public class MemberCheckAllRunsCompletedMessage
    {
        /// <summary>
        /// Gets or sets a value indicating whether all runs succeeded.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets a status text.
        /// </summary>
        public string Message { get; set; } = string.Empty;
    }
}
