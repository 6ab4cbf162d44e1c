/*
 * Sends code check requests to the member-check service over one gRPC channel, which is created
 * from the address at construction and serves every call until Dispose closes it.
 */
using System.Threading;
using System.Threading.Tasks;
using Codecheck.Api.V1;
using Grpc.Net.Client;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Utilities.CodeCheckGrpcAPI
{
    /// <summary>
    /// Calls the member-check tool's CodeCheckService at the given address.
    /// </summary>
    public class GrpcBeamCodeCheckClient : IGrpcBeamCodeCheckClient, IDisposable
    {
        private readonly GrpcChannel channel;
        private readonly CodeCheckService.CodeCheckServiceClient client;

        public GrpcBeamCodeCheckClient(string serviceUrl)
        {
            channel = GrpcChannel.ForAddress(serviceUrl);
            client = new CodeCheckService.CodeCheckServiceClient(channel);
        }

        /// <summary>
        /// ConfigureAwait(false) lets the rest of the call run without the caller's synchronization
        /// context, and the token can cancel the call.
        /// </summary>
        public async Task<CodeCheckResponse> ExecuteCodeCheckAsync(CodeCheckRequest request, CancellationToken cancellationToken = default)
        {
            return await client.ExecuteCodeCheckAsync(request, cancellationToken: cancellationToken).ConfigureAwait(false);
        }

        public void Dispose() => channel.Dispose();
    }
}
