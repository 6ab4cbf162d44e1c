/*
 * Checks that a plot's CSV file for a named series is placed beside the workspace file, below one
 * folder for each concept on the plot's path.
 */
using GALDALOR.Sesam.Commons.ConceptCore;
using Xunit;

namespace Tests.Geometry;

[Collection("UnitProvider.Default")]
public class ConceptFilesTests
{
    [Fact]
    public void ConceptFilesGoToTheConceptFolderBesideTheWorkspaceFile()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var workspace = new Workspace { Name = "Ws" };
        ((IWorkspace)workspace).SetFileName(Path.Combine(folder, "Ws.hydx"));
        var plot = new Plot(new Folder(workspace, "Plots"), "Rao");

        var file = plot.GetCsvFilePath("Heave");

        Assert.Equal(Path.Combine(folder, "Plots", "Rao", "Heave.csv"), file);
        // The test creates only the temp folder, so Plots/Rao is made by the concept code it
        // calls.
        Assert.True(Directory.Exists(Path.Combine(folder, "Plots", "Rao")));
    }
}
