/*
 * Exports a plot concept with JavaScriptExportService and reads the UTF-8 text back, checking that
 * the script sets the plot's values by its name, including the axis type left at its initial
 * value, and holds no TelemetryLogger reference.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using Xunit;

namespace Tests.Geometry;

[Collection("UnitProvider.Default")]
public class JavaScriptExportTests
{
    [Fact]
    public void ConceptExportsAsAScriptThatSetsItsValues()
    {
        var workspace = new Workspace();
        var plot = new Plot(workspace, "Rao") { Title = "Heave" };
        var stream = new MemoryStream();

        new JavaScriptExportService(new JavaScriptBuilder()).Export(plot, stream, "Product", "1.0");

        var script = System.Text.Encoding.UTF8.GetString(stream.ToArray());
        Assert.Contains("Rao.Title = \"Heave\";", script);
        Assert.Contains("Rao.XAxisType = AxisType.Linear;", script);
        Assert.DoesNotContain("TelemetryLogger", script);
    }
}
