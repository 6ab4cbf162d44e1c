/*
 * Asynchronous gRPC client contract that sends one beam code-check request and awaits its
 * response.
 */
using System.Threading;
using System.Threading.Tasks;
using Codecheck.Api.V1;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Utilities.CodeCheckGrpcAPI
{
    public interface IGrpcBeamCodeCheckClient
    {
        /// <summary>
        /// If no token is passed, the default token is used, and it never signals cancellation.
        /// </summary>
        Task<CodeCheckResponse> ExecuteCodeCheckAsync(CodeCheckRequest request, CancellationToken cancellationToken = default);
    }
}
