/*
 * Finds the winding of a panel's corner nodes in the XY plane. The ids are de-duplicated and
 * looked up, then the shoelace terms are summed, which together give twice the signed area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Commons.IO.Hydro.WamitFiles;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.IO;

public class PanelOrientationCalculator
{
    public double CalculatePanelOrientation(int[] nodeIds, Dictionary<int, Point3D> allNodes)
    {
        var points = nodeIds.Distinct().Select(id => allNodes[id]).ToList();
        return CalculateOrientation(points);
    }

    private static double CalculateOrientation(List<Point3D> points)
    {
        if (points.Count < 3)
            throw new ArgumentException("At least three points are required to calculate orientation.");

        var sum = 0.0;
        for (var i = 0; i < points.Count; i++)
        {
            var current = points[i];
            var next = points[(i + 1) % points.Count]; // Wrap around to the first point

            sum += (current.X - next.X) * (current.Y + next.Y);
        }
        // A positive sum means counter-clockwise and returns 1; for (0,0), (1,0), (0,1) the sum is
        // 0 + 1 + 0 = 1. A zero or negative sum returns -1.
        return sum > 0 ? 1 : -1;

    }
}
