using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Engineering;

/// <summary>
/// Computer methods for polygon operations including coplanarity and collinearity detection.
/// </summary>
public class PolygonComputer
{
    /// <summary>
    /// Determines whether all points in a polygon represented by a list of points are collinear
    /// (lying on the same line) within equal to or greater than the specified tolerance.
    /// </summary>
    /// <param name="polygon">A list of points representing the polygon. Each point must have valid X, Y, and Z coordinates.</param>
    /// <param name="tolerance">The tolerance value. Points are considered collinear if the point-to-line distance is less than or equal to this value</param>
    /// <returns>true if all points are collinear; otherwise, false.</returns>
    public static bool ArePointsCollinear(List<Point> polygon, double tolerance = 1e-10)
    {
        if (polygon == null) throw new ArgumentNullException(nameof(polygon));
        if (polygon.Count < 2)
            throw new ArgumentException("Polygon must contain at least 2 points.", nameof(polygon));

        // With exactly two points there is no third point to measure, so no distance check is
        // needed. This holds even when the two points coincide.
        if (polygon.Count == 2)
            return true; // Two points are always collinear

        // Find the first two distinct points to define the line
        int point1Index = -1;
        int point2Index = -1;
        Point point1 = default;
        Point point2 = default;

        // Find the first distinct point
        for (int i = 0; i < polygon.Count; i++)
        {
            // This loop always stops at index 0, so point1 is polygon[0]. It is the origin for
            // every distance measured below.
            point1Index = i;
            point1 = polygon[i];
            break;
        }

        // Find the second distinct point
        for (int i = point1Index + 1; i < polygon.Count; i++)
        {
            // The second point must be more than tolerance away from point1. That keeps
            // lineDirectionLength well above zero, and the distance below divides by it.
            if (PointAlgorithms.Length(point1, polygon[i]) > tolerance)
            {
                point2Index = i;
                point2 = polygon[i];
                break;
            }
        }

        // If all points are the same, they are collinear
        if (point2Index == -1)
            return true;

        // Create direction vector of the line through point1 and point2
        Point lineDirection = new Point(
            point2.X - point1.X,
            point2.Y - point1.Y,
            point2.Z - point1.Z
        );

        // Computed once and reused as the divisor. It is non-zero because point2 was chosen more
        // than tolerance away from point1.
        double lineDirectionLength = PointAlgorithms.Length(lineDirection);

        // Check each remaining point to see if it lies on the line through point1 and point2
        for (int i = 0; i < polygon.Count; i++)
        {
            // Only the two defining indices are skipped. Earlier duplicates of point1 are still
            // tested and give a distance of zero.
            if (i == point1Index || i == point2Index) continue;

            Point testPoint = polygon[i];

            // Create vector from point1 to test point
            Point vectorToTestPoint = new Point(
                testPoint.X - point1.X,
                testPoint.Y - point1.Y,
                testPoint.Z - point1.Z
            );

            // If the test point is collinear with the line, the cross product of lineDirection and vectorToTestPoint should be zero.
            // The magnitude of the cross product divided by the line length gives the distance from the test point to the line, which should be within the tolerance.
            Point crossProduct = PointAlgorithms.CrossProduct(lineDirection, vectorToTestPoint);
            // |d × v| = |d||v|sin θ, so dividing by |d| gives the perpendicular distance. Example:
            // a line from (0,0,0) to (2,0,0) and a test point (1,3,0) give a cross product of
            // (0,0,6), length 6, and 6 / 2 = 3.
            double distanceToLine = PointAlgorithms.Length(crossProduct) / lineDirectionLength;
            // The test is strictly greater, so a distance exactly equal to tolerance still counts
            // as on the line.
            if (distanceToLine > tolerance)
                return false; // Point is not on the line
        }

        return true; // All points are on the line
    }


    /// <summary>
    /// Determines whether all points in a polygon represented by a list of points are coplanar
    /// (lying on the same plane) within the specified tolerance.
    /// </summary>
    /// <param name="polygon">A list of points representing the polygon. Each point must have valid X, Y, and Z coordinates.</param>
    /// <param name="tolerance">The tolerance value. Points are considered coplanar if the dot product 
    /// of the vector from plane origin to the point with plane normal is less than or equal to this value.</param>
    /// <returns>true if all points are coplanar; otherwise, false.</returns>
    public static bool ArePointsCoplanar(List<Point> polygon, double tolerance = 1e-10)
    {
        if (polygon == null) throw new ArgumentNullException(nameof(polygon));
        if (polygon.Count < 3) throw new ArgumentException("Polygon must contain at least 3 points to determine a plane.", nameof(polygon));

        // Any three points lie in some plane, so no check is made.
        if (polygon.Count == 3)
            return true; // Three points always define a plane

        // Establish plane using first three non-collinear points
        int origin = -1;
        int secondPoint = -1;
        Point planeNormal = default;
        bool planeFound = false;

        // Find origin point (first distinct point)
        origin = 0;
        Point originPoint = polygon[origin];

        // Find second distinct point
        for (int i = origin + 1; i < polygon.Count; i++)
        {
            // Points within tolerance of the origin are skipped, so that originToSecond has a
            // usable length.
            if (PointAlgorithms.Length(originPoint, polygon[i]) > tolerance)
            {
                secondPoint = i;
                break;
            }
        }

        // Every point lies within tolerance of the first one. This is reported as coplanar rather
        // than rejected.
        if (secondPoint == -1) return true; // All points are the same

        Point secondPointCoord = polygon[secondPoint];

        // Find third non-collinear point to establish plane
        for (int i = secondPoint + 1; i < polygon.Count; i++)
        {
            // Create vectors from origin
            Point originToSecond = new Point(
                secondPointCoord.X - originPoint.X,
                secondPointCoord.Y - originPoint.Y,
                secondPointCoord.Z - originPoint.Z
            );
            Point originToThird = new Point(
                polygon[i].X - originPoint.X,
                polygon[i].Y - originPoint.Y,
                polygon[i].Z - originPoint.Z
            );

            // Compute normal to the plane using cross product: N = vector0to1 × vector0to2
            Point potentialNormal = PointAlgorithms.CrossProduct(originToSecond, originToThird);
            // The cross product length is the parallelogram area, not a distance, so tolerance is
            // compared against an area here. A nearly collinear candidate is skipped and the next
            // point is tried.
            if (PointAlgorithms.Length(potentialNormal) > tolerance)
            {
                // The normal is normalized so that the dot product below is a distance in length
                // units. Example: normal (0,0,1), origin (0,0,0) and point (5,2,0.3) give 0.3.
                planeNormal = PointAlgorithms.Normalize(potentialNormal);
                planeFound = true;
                break;
            }
        }

        // Points on one line lie in infinitely many planes, so the result is true.
        if (!planeFound) return true; // All points are collinear

        // Check if all points lie on this plane
        for (int i = 0; i < polygon.Count; i++)
        {
            // The origin and the points that defined the plane are also visited. They give a
            // distance of zero.
            Point currentPoint = polygon[i];

            // Compute vector from origin to current point
            Point originToPoint = new Point(
                currentPoint.X - originPoint.X,
                currentPoint.Y - originPoint.Y,
                currentPoint.Z - originPoint.Z
            );

            // Compute dot product with plane normal
            double distance = Math.Abs(PointAlgorithms.DotProduct(originToPoint, planeNormal));

            // Check if point lies on plane
            if (distance > tolerance)
                return false; // Point is above or below the plane
        }

        return true; // All points are on the same plane
    }

    /// <summary>
    /// Attempts to determine the plane that best fits the specified set of 3D points.
    /// </summary>
    /// <param name="polygon">The collection of points in 3D space from which to compute the plane. Must contain at least three points to define a plane.</param>
    /// <param name="planeNormal">When this method returns, contains the normalized normal vector of the determined plane, if the computation succeeded; otherwise, contains the default value.</param>
    /// <param name="planePoint">When this method returns, contains the point on the determined plane from which the normal originates, if the computation succeeded; otherwise, contains the default value.</param>
    /// <param name="tolerance">An optional tolerance value to account for numerical precision errors. The default is 1e-10.</param>
    /// <returns>true if a plane could be determined successfully; otherwise, false.</returns>
    public static bool TryGetPlane(List<Point> polygon, out Point planeNormal, out Point planePoint, double tolerance = 1e-10)
    {
        // The out values are set before any return or throw. On a false return they stay default.
        planeNormal = default;
        planePoint = default;
        if (polygon == null) throw new ArgumentNullException(nameof(polygon));
        if (polygon.Count < 3) throw new ArgumentException("Polygon must contain at least 3 points to determine a plane.", nameof(polygon));

        // Establish origin of the plane using first point
        Point origin = polygon[0];

        // Find second distinct point
        int secondPoint = -1;
        for (int i = 1; i < polygon.Count; i++)
        {
            if (PointAlgorithms.Length(origin, polygon[i]) > tolerance)
            {
                secondPoint = i;
                break;
            }
        }
        // Unlike ArePointsCoplanar, degenerate input returns false here rather than true.
        if (secondPoint < 0)
        {
            // All points are the same (or closer than tolerance); no plane can be defined
            return false;
        }

        Point secondPointCoord = polygon[secondPoint];

        // Create vector from origin to second point
        Point originToSecond = new Point(
            secondPointCoord.X - origin.X,
            secondPointCoord.Y - origin.Y,
            secondPointCoord.Z - origin.Z
        );

        // Find third non-collinear point to establish plane
        for (int i = secondPoint + 1; i < polygon.Count; i++)
        {
            Point currentPoint = polygon[i];
            // Create vector from origin to current point
            Point originToCurrent = new Point(
                currentPoint.X - origin.X,
                currentPoint.Y - origin.Y,
                currentPoint.Z - origin.Z
            );

            // Compute normal to the plane using cross product: N = vector0to1 × vector0to2
            Point potentialNormal = PointAlgorithms.CrossProduct(originToSecond, originToCurrent);

            // Same area-based threshold as in ArePointsCoplanar. The plane comes from the first
            // non-collinear triple, not from a fit over all points.
            if (PointAlgorithms.Length(potentialNormal) > tolerance)
            {
                // Found a valid plane normal; normalize it
                planeNormal = PointAlgorithms.Normalize(potentialNormal);
                // planePoint is always polygon[0].
                planePoint = origin;
                return true;
            }
        }

        // All points are collinear; no plane can be defined
        return false;
    }

    /// <summary>
    /// Checks if a polygon is closed (first point equals last point within tolerance).
    /// </summary>
    /// <param name="polygon">A list of points representing the linestrim. Each point must have valid X, Y, and Z coordinates.</param>
    /// <param name="tolerance">The tolerance value for point coincidence.</param>
    /// <returns>true if the linestrim is closed; otherwise, false.</returns>
    public static bool IsPolygonClosed(List<Point> polygon, double tolerance = 1e-10)
    {
        if (polygon == null) throw new ArgumentNullException(nameof(polygon));
        if (polygon.Count < 2)
            throw new ArgumentException("Polygon must contain at least 2 points.", nameof(polygon));

        Point first = polygon[0];
        Point last = polygon[polygon.Count - 1];
        // The comparison is inclusive, so a closing duplicate within tolerance makes the outline
        // closed.
        return PointAlgorithms.Length(first, last) <= tolerance;
    }

    /// <summary>
    /// Checks if a polygon contains closed loops by detecting coincident points.
    /// A closed loop exists if any two points in the linestrim are coincident (including the closing segment if it exists).
    /// </summary>
    /// <param name="polygon">A list of points representing the linestrim. Each point must have valid X, Y, and Z coordinates.</param>
    /// <param name="tolerance">The tolerance value for point coincidence.</param>
    /// <returns>true if the linestrim contains closed loops; otherwise, false.</returns>
    public static bool HasClosedLoops(List<Point> polygon, double tolerance = 1e-10)
    {
        if (polygon == null) throw new ArgumentNullException(nameof(polygon));
        if (polygon.Count < 3)
            throw new ArgumentException("Polygon must contain at least 3 points to detect loops.", nameof(polygon));

        // The closed state decides whether the (0, last) pair is excluded from the comparisons
        // below.
        bool isClosed = IsPolygonClosed(polygon, tolerance);

        for (int i = 0; i < polygon.Count; i++)
        {
            Point currentPoint = polygon[i];
            int startJ = i + 1;
            int endJ = polygon.Count;
            // Only the (0, last) pair is excluded. Any other coincidence, including one involving
            // index 0, still counts as a loop.
            if (isClosed)
            {
                // When the polygon is closed, exclude the trivial coincidence between
                // the last point and the first point.
                if (i == 0)
                {
                    // For the first point, don't compare with the last point (closing duplicate)
                    endJ = polygon.Count - 1;
                }
                else if (i == polygon.Count - 1)
                {
                    // The last point is already compared with all points that came before it
                    continue;
                }
            }

            // j starts after i, so each pair is compared once. The cost is O(n²) distance checks.
            for (int j = startJ; j < endJ; j++)
            {
                Point otherPoint = polygon[j];

                // Check if points are coincident
                if (PointAlgorithms.Length(currentPoint, otherPoint) <= tolerance)
                {
                    return true; // Found a closed loop
                }
            }

        }

        return false; // No closed loops found
    }

    /// <summary>
    /// Finds all closed loops in a polygon by detecting coincident points.
    /// </summary>
    /// <param name="polygon">A list of points representing the linestrim. Each point must have valid X, Y, and Z coordinates.</param>
    /// <param name="tolerance">The tolerance value for point coincidence.</param>
    /// <returns>A list of tuples containing the start and end indices (0-based) of each closed loop found.</returns>
    public static List<(int startIndex, int endIndex)> FindClosedLoops(List<Point> polygon, double tolerance = 1e-10)
    {
        var closedLoops = new List<(int startIndex, int endIndex)>();

        // Fewer than 3 points returns an empty list here, whereas HasClosedLoops throws in that
        // case.
        if (polygon == null) throw new ArgumentNullException(nameof(polygon));
        if (polygon.Count < 3)
            return closedLoops; // Need at least 3 points for a loop

        bool isClosed = IsPolygonClosed(polygon, tolerance);

        // If polygon is closed, include the closing loop (first to last point)
        if (isClosed)
        {
            // When the outline is closed, the (0, last) entry is always first.
            // AnalyzePolygonStructure discounts exactly one entry because of it.
            closedLoops.Add((0, polygon.Count - 1));
        }

        // Find coincident points (potential loop boundaries)
        for (int i = 0; i < polygon.Count; i++)
        {
            Point currentPoint = polygon[i];
            int startJ = i + 1;
            int endJ = polygon.Count;
            if (isClosed)
            {
                // When the polygon is closed, exclude the trivial coincidence between
                // the last point and the first point.
                // This prevents the closing segment from being detected as an unintended boundary loop.
                if (i == 0)
                {
                    // For the first point, don't compare with the last point (closing duplicate)
                    endJ = polygon.Count - 1;
                }
                else if (i == polygon.Count - 1)
                {
                    // The last point is already compared with all points that came before it
                    continue;
                }
            }

            // For each point, compare only with subsequent points to avoid duplicate pairs
            for (int j = startJ; j < endJ; j++)
            {
                // Every coincident pair is recorded, not just the first. Example: points A, B, C,
                // B, D give the entry (1, 3).
                Point otherPoint = polygon[j];

                // Check if points are coincident
                if (PointAlgorithms.Length(currentPoint, otherPoint) <= tolerance)
                {
                    // Found a closed loop from i to j
                    closedLoops.Add((i, j));
                }
            }
        }

        return closedLoops;
    }

    /// <summary>
    /// Analyzes a polygon to determine its structural properties.
    /// </summary>
    /// <param name="polygon">A list of points representing the linestrim. Each point must have valid X, Y, and Z coordinates.</param>
    /// <param name="tolerance">The tolerance value for point coincidence.</param>
    /// <returns>A tuple containing (isClosed, hasClosedLoops, hasBranches, branches, loops).</returns>
    public static (bool isClosed, bool hasClosedLoops, bool hasBranches, List<int> branches, List<(int startIndex, int endIndex)> loops) AnalyzePolygonStructure(List<Point> polygon, double tolerance = 1e-10)
    {
        if (polygon == null) throw new ArgumentNullException(nameof(polygon));
        if (polygon.Count < 2)
            return (false, false, false, new List<int>(), new List<(int, int)>());

        bool isClosed = IsPolygonClosed(polygon, tolerance);
        var closedLoops = FindClosedLoops(polygon, tolerance);
        // Example: a closed outline with one interior coincidence gives 2 entries, and 2 > 1 means
        // true.
        bool hasClosedLoops = closedLoops.Count > (isClosed ? 1 : 0); // Subtract 1 if closed due to the (0, last) entry being a trivial loop.

        // Find potential branch points within the polygon
        var branches = new List<int>();
        // Counts how many loop entries use an index as a start or an end. Example: the loops (0,5)
        // and (0,3) give index 0 a count of 2, so index 0 becomes a branch point.
        var pointConnections = new Dictionary<int, int>(); // Maps point index to connection count

        foreach (var loop in closedLoops)
        {
            int start = loop.startIndex;
            int end = loop.endIndex;

            // Initialize connection counts
            if (!pointConnections.ContainsKey(start)) pointConnections[start] = 0;
            if (!pointConnections.ContainsKey(end)) pointConnections[end] = 0;

            pointConnections[start]++;
            pointConnections[end]++;
        }

        // Points with more than 1 connection are branch points
        foreach (var kvp in pointConnections)
        {
            // In a closed outline, index 0 already has one count from the (0, last) entry. Any
            // further loop starting at 0 therefore marks it as a branch.
            if (kvp.Value > 1)
            {
                branches.Add(kvp.Key);
            }
        }

        bool hasBranches = branches.Count > 0;

        return (isClosed, hasClosedLoops, hasBranches, branches, closedLoops);
    }
}
