/*
 * Legend orientation choice between a horizontal and a vertical layout.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public enum PlotLegendOrientation
{
    Horizontal,
    Vertical
}
