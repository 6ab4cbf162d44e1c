using GALDALOR.Sesam.Commons.ConceptCore;
using Xunit;

namespace Tests.Geometry;

/// <summary>060's WorkspaceObject over a workspace with concepts.</summary>
[Collection("UnitProvider.Default")]
public class WorkspaceObjectTests
{
    [Fact]
    public void ReferenceListForAVisibleListHoldsEveryConceptThenTheEmptyReference()
    {
        var workspace = new Workspace();
        var rao = new Plot(workspace, "Rao");
        var motion = new Plot(workspace, "Motion");

        // includeEmpty appends the null reference through 025's ListExtensions.Concat.
        var references = workspace.CreateReferenceList<Plot>().ToList();

        Assert.Equal([rao, motion, null], references.Select(r => r.Value));
    }
}
