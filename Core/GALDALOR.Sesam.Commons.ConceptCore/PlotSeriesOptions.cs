/*
 * Bundles marker, line style and axis-title settings for plot series, and replaces any null part
 * with its default so consumers never see null.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public record PlotSeriesOptions(MarkerOptions? MarkerOptions = null, LineStyleOptions? LineOptions = null,
                                AxisLabelsOptions? AxisLabelsOptions = null)
{
    /// <summary>
    /// Each property shares its parameter's name and is initialised from it, so a null argument
    /// becomes the default; for markers that is None with Fill, which adds no markers.
    /// </summary>
    public MarkerOptions MarkerOptions { get; } = MarkerOptions
                                                  ?? new MarkerOptions(MarkerType.None,
                                                                       MarkerFillMode.Fill);

    public LineStyleOptions LineOptions { get; } = LineOptions ?? new LineStyleOptions();

    public AxisLabelsOptions AxisLabelsOptions { get; } = AxisLabelsOptions ?? new AxisLabelsOptions();
}

public record MarkerOptions(MarkerType MarkerType = MarkerType.None,
                            MarkerFillMode FillMode = MarkerFillMode.Fill,
                            double Size = 0,
                            bool VaryByGroup = false);

public record LineStyleOptions(LineStyle LineStyle = LineStyle.Solid,
                               bool VaryByGroup = false);

/// <summary>
/// By default only the Y axis title is assigned.
/// </summary>
public record AxisLabelsOptions(bool AssignXAxisLabel = false,
                                bool AssignYAxisLabel = true);
