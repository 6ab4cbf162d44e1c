/*
 * Twelve legend positions, three each for the top, bottom, left and right sides.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public enum PlotLegendPosition
{
    TopLeft,
    TopCenter,
    TopRight,
    BottomLeft,
    BottomCenter,
    BottomRight,
    LeftTop,
    LeftMiddle,
    LeftBottom,
    RightTop,
    RightMiddle,
    RightBottom
}
