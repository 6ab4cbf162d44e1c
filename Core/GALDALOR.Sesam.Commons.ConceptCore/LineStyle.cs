/*
 * Line patterns from solid through dash-dot combinations, plus None as the last value.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public enum LineStyle
{
    Solid,
    Dot,
    Dash,
    DashDot,
    DashDotDot,
    DashDashDot,
    None
}
