/*
 * A concept that returns an OxyPlot PlotModel, and a part with settable visibility.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using OxyPlot;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public interface IPlottable : IConcept
{
    PlotModel GetPlotModel();
}

public interface IPlottablePart
{
    bool IsVisible { get; set; }
}
