/*
 * Measures squared distances between points, and uses them to tell whether two cut segments run
 * the same way when they are chained.
 */
using System;
using System.Runtime.CompilerServices;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
	/// Provides useful operations on WD mesh objects.
	/// </summary>
	public static class GeometryUtils
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double DistanceSquared(Point3D p1, Point3D p2)
        {
            var dx = p1.X - p2.X;
            var dy = p1.Y - p2.Y;
            var dz = p1.Z - p2.Z;
            return dx*dx + dy*dy + dz*dz;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean ArePointingInSimilarDirections(IntersectionSegment line0, Boolean firstEnd0, IntersectionSegment line1)
		{
			Point3D test0from = line0.P0;
			Point3D test0to = line0.P1;
			if (!firstEnd0)
			{
				test0from = line0.P1;
				test0to = line0.P0;
			}
			Point3D test1from = line1.P0;
			Point3D test1to = line1.P1;
			// When firstEnd0 is true, line0 runs from P0 to P1. The method returns true when
			// line1.P0 is nearer line0's start than line1.P1 is to line0's end. Both distances are
			// squared: for example, 1 against 16 gives true.
			Double dist00 = DistanceSquared(test0from, test1from);
			Double dist11 = DistanceSquared(test0to, test1to);
			return dist00 < dist11;
		}
    }
}
