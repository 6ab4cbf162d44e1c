// Stand-in for the member-check tool (CodeCheckTool), which is not rebuilt here. It serves the
// CodeCheckService that 071's MemberCheckGrpcNode calls, on the address its --urls argument names:
// a request is Done when the result (.SIN) file and the code check data file it names exist, and
// Error (with the missing file in the message) when not. It checks no member.
using Codecheck.Api.V1;
using Grpc.Core;
using Microsoft.AspNetCore.Server.Kestrel.Core;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(options => options.ConfigureEndpointDefaults(endpoint => endpoint.Protocols = HttpProtocols.Http2));
builder.Services.AddGrpc();
var app = builder.Build();
app.MapGrpcService<CodeCheckServiceStandIn>();
app.Run();

internal sealed class CodeCheckServiceStandIn : CodeCheckService.CodeCheckServiceBase
{
    public override Task<CodeCheckResponse> ExecuteCodeCheck(CodeCheckRequest request, ServerCallContext context)
    {
        var missing = new[] { request.SinFilePath, request.CodeCheckDataFile }
            .Where(path => !string.IsNullOrEmpty(path) && !File.Exists(path)).ToList();
        return Task.FromResult(new CodeCheckResponse
        {
            SessionId = request.SessionId,
            Status = missing.Count == 0 ? SessionStatus.Done : SessionStatus.Error,
            StatusMessage = missing.Count == 0
                ? $"Member check '{request.RunName}' ({request.CodeName}) of {request.SinFilePath} done."
                : $"File not found: {string.Join(", ", missing)}"
        });
    }
}
