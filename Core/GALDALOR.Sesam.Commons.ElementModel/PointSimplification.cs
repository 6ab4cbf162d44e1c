using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Methods for simplifying collections of points.
    /// </summary>
    public static class PointSimplification
    {
        /// <summary>
        /// Removes consecutive points that lie closer to each other than the tolerance.
        /// </summary>
        /// <param name="points">The points of the cut.</param>
        /// <param name="tolerance">The distance below which points are treated as duplicates.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveDuplicates(List<Point3D> points, Double tolerance)
        {
            Double toleranceSquared = tolerance*tolerance;
            Boolean oneRemoved = true;
            while (oneRemoved)
            {
                oneRemoved = false;
                // After RemoveAt the loop index still advances, so a later point is skipped. The
                // outer loop repeats until a full pass removes nothing.
                for (Int32 i = 1; i < points.Count; ++i)
                {
                    if (GeometryUtils.DistanceSquared(points[i], points[i - 1]) < toleranceSquared)
                    {
                        points.RemoveAt(i);
                        oneRemoved = true;
                    }
                }
            }
        }

        /// <summary>
        /// Checks if all the points in the cut lie on the same line, if so remove all but the first and the last points.
        /// </summary>
        /// <param name="points">The points of the cut.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveCollinear(List<Point3D> points)
        {
            LineWith3D line = new LineWith3D();
            Int32 numberOfCollinear;
            do
            {
                numberOfCollinear = 0;
                // Each removal restarts the scan from the beginning, which is quadratic for long
                // collinear runs. The end points are never removed.
                for (Int32 i = 0; i < points.Count - 2; ++i)
                {
                    //Are the three points collinear?
                    line.ConstructPointPoint(points[i], points[i + 2]);
                    Double distance = line.DistanceToPoint(points[i + 1]);
                    // The 0.001 tolerance is absolute, in model units, regardless of the model's
                    // scale.
                    if (distance < 0.001)
                    {
                        points.RemoveAt(i + 1);
                        numberOfCollinear++;
                        break;
                    }
                }
            } while (numberOfCollinear > 0);
        }        
    }
}
