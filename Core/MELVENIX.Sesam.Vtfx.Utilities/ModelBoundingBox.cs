/*
 * Computes an axis-aligned box around all node coordinates of a model. CalculateBoundingBox turns
 * each coordinate into a point, and GetMinMaxPoints scans those points once for the extremes on
 * each axis, which become the box corners.
 */
using MELVENIX.Sesam.Vtfx.Interfaces;
using OBBEBEX.One.Geometry;

namespace MELVENIX.Sesam.Vtfx.Utilities;

public class ModelBoundingBox
{
    public static Rect3D CalculateBoundingBox(INodeModel nodeModel)
    {

        var gnodePoints = nodeModel.GetGcoords().Select(gcoord => new Point3D(gcoord.Xcoord, gcoord.Ycoord, gcoord.Zcoord));

        GetMinMaxPoints(gnodePoints, out Point3D minPoint, out Point3D maxPoint);

        var bbox = new Rect3D(minPoint, maxPoint);
        
        return bbox;
    }

    /// <summary>
    /// Method to get the min and max values of a list of points
    /// </summary>
    /// <param name="points"> list of points</param>
    /// <exception cref="ArgumentException">if the list is empty</exception>
    public static void GetMinMaxPoints(IEnumerable<Point3D> points, out Point3D minPoint, out Point3D maxPoint)
    {
        // An empty node model reaches this check through CalculateBoundingBox, so it surfaces as
        // an ArgumentException rather than as a box built from the sentinel values below.
        if (points == null || points.Count() == 0)
        {
            throw new ArgumentException("The list of points cannot be null or empty.");
        }

        // The sentinels start at the opposite extremes (MinValue is the most negative double), so
        // the first point replaces all six; NaN coordinates fail every comparison and never change
        // a bound.
        double minX = double.MaxValue;
        double minY = double.MaxValue;
        double minZ = double.MaxValue;
        double maxX = double.MinValue;
        double maxY = double.MinValue;
        double maxZ = double.MinValue;

        // Example: points (1,5,2) and (3,-1,4) give min (1,-1,2) and max (3,5,4).
        foreach (var point in points)
        {
            if (point.X < minX)
            {
                minX = point.X;
            }

            if (point.Y < minY)
            {
                minY = point.Y;
            }

            if (point.Z < minZ)
            {
                minZ = point.Z;
            }

            if (point.X > maxX)
            {
                maxX = point.X;
            }

            if (point.Y > maxY)
            {
                maxY = point.Y;
            }

            if (point.Z > maxZ)
            {
                maxZ = point.Z;
            }
        }

        minPoint = new Point3D(minX, minY, minZ);
        maxPoint = new Point3D(maxX, maxY, maxZ);
    }
}
