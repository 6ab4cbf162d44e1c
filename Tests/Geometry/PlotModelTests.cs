/*
 * Builds an OxyPlot model from a plot concept and checks that the concept's title and axis titles
 * carry over and that no series is added.
 */
using GALDALOR.Sesam.Commons.ConceptCore;
using OxyPlot.Axes;
using Xunit;

namespace Tests.Geometry;

[Collection("UnitProvider.Default")]
public class PlotModelTests
{
    [Fact]
    public void PlotConceptBuildsAnOxyPlotModelWithItsTitlesAndAxes()
    {
        var workspace = new Workspace();
        var plot = new Plot(workspace, "Rao") { Title = "Heave", XAxisTitle = "Period", YAxisTitle = "Amplitude" };

        var model = plot.GetPlotModel();

        Assert.Contains(plot, workspace.Children);
        Assert.Equal("Heave", model.Title);
        // Assert.Collection also fixes count and order: exactly two axes, the bottom X axis first,
        // then the left Y axis.
        Assert.Collection(model.Axes,
            x => Assert.Equal((AxisPosition.Bottom, "Period"), (x.Position, x.Title)),
            y => Assert.Equal((AxisPosition.Left, "Amplitude"), (y.Position, y.Title)));
        Assert.Empty(model.Series);
    }
}
