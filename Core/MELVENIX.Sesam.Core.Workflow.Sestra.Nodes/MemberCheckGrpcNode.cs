/*
 * Runs one member check through a gRPC code-check service and publishes a completion message
 * carrying success, status text and this node's run index. The node for run 0 reacts to a start
 * message and every later node to a continue message whose index equals its own, so a chain of
 * these nodes executes in index order as each completion leads the chain node to send the next
 * continue. Execution makes sure the service host is started, builds a request from the stored
 * directives and paths, and awaits the service. Any exception is reported as a failed completion
 * rather than thrown. The SIN file path comes from the open-file directive, else the run
 * directive, else the working directory.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Codecheck.Api.V1;
    using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
    using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;
    using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
    using MELVENIX.Sesam.Core.Workflow.Sestra.Utilities.CodeCheckGrpcAPI;

    /// <summary>
    /// Executes a member check with the gRPC member-check service and publishes success/failure.
    /// </summary>
    public class MemberCheckGrpcNode : AnalysisNetworkNode
    {
        private readonly string workingDirectory;
        private readonly MemberCheckRunDirective? memberCheckDirective;
        private readonly CodeOfPracticeDirective? codeOfPracticeDirective;
        private readonly FatigueAnalysis.Directives.File.OpenFile? fileOpenDirective;
        private readonly MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define.BeamSplitDirective? beamSplitDirective;
        /// <summary>
        /// Appears in this class only in log text; the request does not carry it.
        /// </summary>
        private readonly string serviceUrl;
        private readonly ICodeCheckServiceHost serviceHost;
        private readonly IGrpcBeamCodeCheckClient grpcClient;
        private readonly string codeCheckDataFilePath;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberCheckGrpcNode"/> class.
        /// </summary>
        /// <param name="workingDirectory">Analysis working directory.</param>
        /// <param name="memberCheckDirective">Parsed member check directive.</param>
        /// <param name="input">Additional inputs used by the gRPC member check.</param>
        /// <param name="serviceHost">Code check service host.</param>
        /// <param name="grpcClient">gRPC code check client.</param>
        /// <param name="runIndex">Zero-based index of this run in the chain.</param>
        /// <param name="serviceUrl">gRPC service URL.</param>
        public MemberCheckGrpcNode(
            string workingDirectory,
            MemberCheckRunDirective? memberCheckDirective,
            MemberCheckGrpcInput input,
            ICodeCheckServiceHost serviceHost,
            IGrpcBeamCodeCheckClient grpcClient,
            int runIndex = 0,
            string serviceUrl = "http://localhost:5000")
            : base(throttleMessagesFromThisNode: false)
        {
            this.workingDirectory = workingDirectory;
            this.memberCheckDirective = memberCheckDirective;
            this.codeOfPracticeDirective = input.CodeOfPracticeDirective;
            this.beamSplitDirective = input.BeamSplitDirective;
            this.fileOpenDirective = input.FileOpenDirective;
            this.serviceUrl = serviceUrl;
            this.codeCheckDataFilePath = input.CodeCheckDataFilePath;
            this.RunIndex = runIndex;
            // Host and client are required; the directives and paths may be null and become empty
            // strings when the request is built.
            this.serviceHost = serviceHost ?? throw new ArgumentNullException(nameof(serviceHost));
            this.grpcClient = grpcClient ?? throw new ArgumentNullException(nameof(grpcClient));

            // The first run starts on a start message; later runs wait for their continue message
            if (runIndex == 0)
            {
                this.DefineAction<MemberCheckStartMessage>(msg => this.ExecuteMemberCheck());
            }
            else
            {
                // Every later node receives each continue message, so the index check leaves all
                // nodes idle except the matching one; e.g. a continue with RunIndex 2 runs only
                // the node built with runIndex 2.
                this.DefineAction<MemberCheckContinueMessage>(msg =>
                {
                    this.Log($"[Node {this.RunIndex}] Received Continue msg.RunIndex={msg.RunIndex}");
                    if (msg.RunIndex == this.RunIndex)
                    {
                        this.ExecuteMemberCheck();
                    }
                });
            }
        }

        /// <summary>
        /// Gets zero-based run index of the member check (in this chain).
        /// </summary>
        public int RunIndex { get; }

        private void ExecuteMemberCheck()
        {
            // Blocks the message handler until the service call and the completion publish have
            // finished.
            this.ExecuteMemberCheckAndPublishAsync().GetAwaiter().GetResult();
        }

        private async Task<MemberCheckGrpcCompletedMessage> ExecuteMemberCheckAndPublishAsync()
        {
            MemberCheckGrpcCompletedMessage completionMessage;

            try
            {
                this.Log($"Starting gRPC member check for run '{this.memberCheckDirective?.RunName}' on '{this.serviceUrl}'...");

                // Called before every request; if starting the host fails, the error is caught
                // below like a failed call.
                this.serviceHost.EnsureStarted();
                var request = this.BuildRequest();
                var response = await this.grpcClient.ExecuteCodeCheckAsync(request).ConfigureAwait(false);

                this.Log($"Member check completed for run '{this.memberCheckDirective?.RunName}'.");
                // Success requires the service to report Done; any other status publishes a failed
                // completion even though nothing threw. A blank status message is replaced by a
                // generic one naming the run.
                completionMessage = new MemberCheckGrpcCompletedMessage
                {
                    Success = response.Status == SessionStatus.Done,
                    Message = string.IsNullOrWhiteSpace(response.StatusMessage)
                        ? $"Member check '{this.memberCheckDirective?.RunName}' completed."
                        : response.StatusMessage,
                    RunIndex = this.RunIndex
                };
            }
            catch (Exception ex)
            {
                // Catching every exception means a completion message is still published, so the
                // chain node always receives a message to advance on.
                this.Log($"gRPC member check failed for run '{this.memberCheckDirective?.RunName}': {ex.Message}");
                completionMessage = new MemberCheckGrpcCompletedMessage
                {
                    Success = false,
                    Message = $"Member check failed: {ex.Message}",
                    RunIndex = this.RunIndex
                };
            }

            // Reached on both the success and the failure path.
            await this.PublishAsync(completionMessage).ConfigureAwait(false);
            return completionMessage;
        }

        /// <summary>
        /// Builds the <see cref="CodeCheckRequest"/> sent to the service for the configured directive.
        /// </summary>
        /// <returns>Populated gRPC request.</returns>
        public CodeCheckRequest BuildRequest()
        {
            var sinFile = this.ResolveSinFilePath();

            // A new session id for each request, in 32-digit hex form without hyphens; missing
            // directives or a missing working directory become empty strings.
            return new CodeCheckRequest
            {
                SessionId = Guid.NewGuid().ToString("N"),
                CodeName = this.codeOfPracticeDirective?.CodeOfPractice.ToString() ?? string.Empty,
                SinFilePath = sinFile,
                WorkspacePath = this.workingDirectory ?? string.Empty,
                RunName = this.memberCheckDirective?.RunName ?? string.Empty,
                CodeCheckDataFile = this.codeCheckDataFilePath,
                EndOfInput = true
            };
        }

        private string ResolveSinFilePath()
        {
            // Fallback order: the open-file directive, then the run directive's SIN path, then the
            // working directory itself.
            var source = this.fileOpenDirective?.FileName;

            if (string.IsNullOrWhiteSpace(source))
            {
                source = this.memberCheckDirective?.SinFilePath;
            }

            if (string.IsNullOrWhiteSpace(source))
            {
                source = this.workingDirectory ?? string.Empty;
            }

            // Relative names are resolved against the working directory; e.g. 'model' with working
            // directory C:\work becomes C:\work\model.
            var combined = Path.IsPathRooted(source)
                ? source
                : Path.Combine(this.workingDirectory ?? string.Empty, source);

            // Normalises segments such as '..'; a result that is still relative is resolved
            // against the process's current directory.
            combined = Path.GetFullPath(combined);

            // The check ignores case, so 'Model.sin' is kept as is while 'model' becomes
            // 'model.SIN'; when the working directory itself was used, the extension is added to
            // that path.
            if (!combined.EndsWith(".SIN", StringComparison.OrdinalIgnoreCase))
            {
                combined += ".SIN";
            }

            return combined;
        }
    }
}
