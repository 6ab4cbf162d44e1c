using OxyPlot;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public static class PlotStyleCycler
{
    /// <summary>
    /// Order in which marker types are rotated across subgroups.
    /// </summary>
    private static readonly MarkerType[] MarkerPalette =
    [
        MarkerType.Circle,
        MarkerType.Square,
        MarkerType.Diamond,
        MarkerType.Triangle
    ];

    /// <summary>
    /// Order in which line styles are rotated across subgroups.
    /// </summary>
    private static readonly LineStyle[] LineStylePalette =
    [
        LineStyle.Solid,
        LineStyle.Dash,
        LineStyle.Dot,
        LineStyle.DashDot,
        LineStyle.DashDotDot,
        LineStyle.DashDashDot
    ];

    /// <summary>
    /// Returns the next <see cref="MarkerType"/> in the palette after <paramref name="baseMarker"/>,
    /// starting at <paramref name="groupIndex"/> steps ahead and wrapping around.
    /// Use this to give each subgroup its own marker while keeping visual variety.
    /// </summary>
    public static MarkerType GetMarker(MarkerType baseMarker, int groupIndex)
    {
        // Negative indices throw, since the modulo would give a negative array index.
        ArgumentOutOfRangeException.ThrowIfNegative(groupIndex);

        int startIndex = Array.IndexOf(MarkerPalette, baseMarker);
        // A base marker outside the palette, such as None, starts at Circle; e.g. base None with
        // index 5 gives Square.
        if (startIndex < 0) startIndex = 0;

        // Wraps every four steps: base Diamond with index 3 gives Square.
        return MarkerPalette[(startIndex + groupIndex) % MarkerPalette.Length];
    }

    /// <summary>
    /// Returns the next <see cref="LineStyle"/> in the palette after <paramref name="baseStyle"/>,
    /// starting at <paramref name="groupIndex"/> steps ahead and wrapping around.
    /// </summary>
    public static LineStyle GetLineStyle(LineStyle baseStyle, int groupIndex)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(groupIndex);

        int startIndex = Array.IndexOf(LineStylePalette, baseStyle);
        // Styles outside the palette, such as None, start at Solid.
        if (startIndex < 0) startIndex = 0;

        // Wraps every six steps: base Dash with index 6 gives Dash again.
        return LineStylePalette[(startIndex + groupIndex) % LineStylePalette.Length];
    }

    /// <summary>
    /// Returns <paramref name="palette"/>[<paramref name="index"/> % count],
    /// so subgroup i gets +i steps from the current position.
    /// </summary>
    public static OxyColor GetColor(IList<OxyColor> palette, int index)
    {
        ArgumentNullException.ThrowIfNull(palette);
        ArgumentOutOfRangeException.ThrowIfNegative(index);

        // An empty palette throws on the modulo by zero.
        return palette[index % palette.Count];
    }
}
