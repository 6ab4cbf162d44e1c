using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Utility methods for offsetting <see cref="Point"/> coordinates beam result points near the extremes
/// of a beam (beam results near one end).
/// </summary>
public static class BeamResultPoint
{
    /// <summary>
    /// Update beam result points based on their parametrically scaled values, and delta values if necessary (if the
    /// beam result point is too close to one of the beam's main nodes).
    /// </summary>
    /// <param name="point1">Beam result point 1.</param>
    /// <param name="point2">Beam result point 2.</param>
    /// <param name="point1Delta">Delta values used for replacement point 1.</param>
    /// <param name="point2Delta">Delta values used for replacement point 2.</param>
    /// <param name="localAxes">The beam's local X, Y and Z axes.</param>
    /// <param name="delta">One half of the parametric distance assigned to represent the extreme beam ends.
    /// <para>Values between [1e-6 and 1e-4] m are suggested.</para>
    /// </param>
    /// <returns>Replacement coordinate Point values for the input Point arguments <param name="point1"/> and
    /// <param name="point2"/>.
    /// <para>If neither input point is shown to be too close to either end, the same points are returned in
    /// the tuple Result.</para>
    /// </returns>
    public static (Point, Point) UpdateDeltaPoints(
        Point point1,
        Point point2,
        Point point1Delta,
        Point point2Delta,
        List<Point> localAxes,
        double delta)
    {
        // Beam length is taken from the X spread of the two delta points, so equal X values give a
        // zero length and a non-finite xi.
        double beamLength = Math.Abs(point2Delta.X - point1Delta.X);
        // xi is the sum of the two X values over their spread, not a 0..1 position: X values of -1
        // and 3 give 2 / 4 = 0.5.
        double xi = (point1Delta.X + point2Delta.X) / beamLength;

        // Index 1 and 3 re-express both points about a beam end, and any other index keeps the
        // given delta points.
        int useNode = SelectNode(xi, delta);

        if (useNode == 1)
        {
            // Both points are measured from point1, so point1 lands at the local origin.
            return GetDeltaPoints(point1, point1, point2, localAxes);
        }

        if (useNode == 3)
        {
            // Both points are measured from point2, so point2 lands at the local origin.
            return GetDeltaPoints(point2, point1, point2, localAxes);
        }

        // points are by themselves in local coordinate system
        return (point1Delta, point2Delta);
    }

    /// <summary>
    /// Determine (indirectly) the current parametric location within the beam using difference in
    /// <param name="xi"/> from a given <param name="delta"/> value <i>relative to the whole beam</i>.
    /// </summary>
    /// <param name="xi">An X-parameter in the interval [0, 1] representing the parametric location within
    /// the beam where stress extraction is done.</param>
    /// <param name="delta">One half of the parametric distance assigned to represent the extreme beam ends.
    /// <para>Values between [1e-6 and 1e-4] m are suggested.</para>
    /// </param>
    /// <returns>A relative parametric distance index:
    /// <list type="number">
    /// <item><description>1 - "Use Start Node" (close to parametric 0.0).</description></item>
    /// <item><description>2 - "Midpoint Result" (away from either end).</description></item>
    /// <item><description>3 - "Use End Node" (close to parametric 1.0).</description></item>
    /// </list>
    /// </returns>
    public static int SelectNode(double xi, double delta)
    {
        int index;

        // The strict test means xi exactly equal to -delta falls to index 2, not 1.
        if (xi < -delta)
        {
            index = 1;
        }
        else if (delta <= xi)
        {
            index = 3;
        }
        else
        {
            index = 2;
        }

        return index;
    }

    /// <summary>
    /// Expresses both points relative to the chosen point in the beam's local axes by projecting
    /// onto each axis in turn; localAxes must hold at least three entries, ordered X, Y, Z.
    /// </summary>
    private static (Point, Point) GetDeltaPoints(
        Point crossSectionPoint,
        Point point1,
        Point point2,
        List<Point> localAxes)
    {
        // The vector is taken from the chosen point to each input point, so the result is relative
        // to that point.
        Point point1Relative = PointAlgorithms.GetVector(crossSectionPoint, point1, Point.PointType.Created);
        Point point2Relative = PointAlgorithms.GetVector(crossSectionPoint, point2, Point.PointType.Created);

        // The Id is kept from the input point while the type becomes NodeDelta, which marks the
        // result as relative.
        Point point1Delta = new (
            point1.Id,
            PointAlgorithms.DotProduct(point1Relative, localAxes[0]),
            PointAlgorithms.DotProduct(point1Relative, localAxes[1]),
            PointAlgorithms.DotProduct(point1Relative, localAxes[2]),
            Point.PointType.NodeDelta);
        Point point2Delta = new (
            point2.Id,
            PointAlgorithms.DotProduct(point2Relative, localAxes[0]),
            PointAlgorithms.DotProduct(point2Relative, localAxes[1]),
            PointAlgorithms.DotProduct(point2Relative, localAxes[2]),
            Point.PointType.NodeDelta);

        return (point1Delta, point2Delta);
    }
}
