/*
 * Exported through MEF as an application extension, so the API startup command calls Initialize
 * after building the app and the fatigue gRPC service gets mapped as an endpoint.
 */
using Microsoft.AspNetCore.Builder;
using System.ComponentModel.Composition;
using MELVENIX.Sesam.Core.API.Core;
using MELVENIX.Sesam.Core.API.Extensions.Services;

namespace MELVENIX.Sesam.Core.API.Extensions.ApplicationExtensions;

[Export(typeof(IApplicationExtension))]
public class FatigueExtension : IApplicationExtension
{
    public void Initialize(WebApplication app)
    {
        app.MapGrpcService<FatigueAnalysisService>();

    }
}
