using System.Reflection;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using OBBEBEX.Sigma.ApplicationCore;
using Tests.Geometry;
using Xunit;

namespace Tests.Scripting;

/// <summary>
/// A workspace script run by the scripting service with the scripting environment added as its global object, as the
/// application's scripting configuration adds it: "Workspace" and "Reference(...)" are the environment's members; a bare name is assigned as the workspace records references ("x = Reference(path);").
/// </summary>
[Collection("UnitProvider.Default")]
public class ScriptingEnvironmentTests
{
    [Fact]
    public void AScriptReachesTheWorkspaceAndItsConceptsThroughTheScriptingEnvironment()
    {
        var workspace = new Workspace { Name = "Ws" };
        var plot = new Plot(workspace, "Rao");
        var workspaces = DispatchProxy.Create<IWorkspaceService, WordReportTests.CurrentWorkspace>();
        ((WordReportTests.CurrentWorkspace)workspaces).Workspace = workspace;
        var scripting = new ScriptingService(new QuantityProvider());
        scripting.AddGlobalObject(new ScriptingEnvironment(null, workspaces, null, null));

        scripting.Execute("Workspace.Description = \"Heave\";\nrao = Reference(\"/Ws/Rao\");\nrao.Title = Workspace.Description;");

        Assert.Equal("Heave", workspace.Description);
        Assert.Equal("Heave", plot.Title);
    }
}
