/*
 * Holds the title, unit and data field name of one plot axis, and translates the program's own
 * marker and line-style values into OxyPlot's equivalents.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public record AxisInfo(string Title, string Unit, string DataFieldName);

public static class OxyPlotStyleMapper
{
    public static OxyPlot.MarkerType ToOxyMarkerType(MarkerType marker)
    {
        // Any marker value not listed falls back to None, so the series is drawn with no markers.
        return marker switch
        {
            MarkerType.Circle => OxyPlot.MarkerType.Circle,
            MarkerType.Square => OxyPlot.MarkerType.Square,
            MarkerType.Diamond => OxyPlot.MarkerType.Diamond,
            MarkerType.Triangle => OxyPlot.MarkerType.Triangle,
            _ => OxyPlot.MarkerType.None
        };
    }

    public static OxyPlot.LineStyle ToOxyLineStyle(LineStyle lineStyle)
    {
        // Any line style not listed falls back to Solid, so the line stays visible.
        return lineStyle switch
        {
            LineStyle.Solid => OxyPlot.LineStyle.Solid,
            LineStyle.Dash => OxyPlot.LineStyle.Dash,
            LineStyle.Dot => OxyPlot.LineStyle.Dot,
            LineStyle.DashDot => OxyPlot.LineStyle.DashDot,
            LineStyle.DashDotDot => OxyPlot.LineStyle.DashDotDot,
            LineStyle.DashDashDot => OxyPlot.LineStyle.DashDashDot,
            _ => OxyPlot.LineStyle.Solid
        };
    }
}
