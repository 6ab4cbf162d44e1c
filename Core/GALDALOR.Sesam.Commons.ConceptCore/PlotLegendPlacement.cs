/*
 * Legend placement choice between inside and outside the plot.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public enum PlotLegendPlacement
{
    Inside,
    Outside
}
