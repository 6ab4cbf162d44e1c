using System;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Engineering
{
    /// <summary>
    /// Provides functionality to compute the shear centre for straight-line structures.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class uses a simplified algorithm which is valid for cases where:
    /// </para>
    /// <list type="bullet">
    /// <item><description>All points lie on a straight line</description></item>
    /// <item><description>Thickness varies linearly along each edge</description></item>
    /// </list>
    /// </remarks>
    public static class ShearCentreComputerStraightLine
    {
        /// <summary>
        /// Computes the shear centre for a polygon where all points lie on a straight line.
        /// </summary>
        /// <param name="graph">The polygon graph representing the cross-section or structure.</param>
        /// <param name="shearCenterGlobal">
        /// The shear centre position in global coordinates. For straight-line structures, 
        /// this is computed as the centroid of the line (since eta = 0 when all points are collinear).
        /// </param>
        /// <param name="areaCentre">
        /// The centroid (area centre) of the straight line structure in global coordinates.
        /// </param>
        /// <param name="lineDirection">
        /// The normalized direction vector of the straight line.
        /// </param>
        /// <param name="hasUniformThickness">
        /// True if all edges have the same constant thickness.
        /// </param>
        /// <param name="verifyCollinearity">
        /// True to verify that all points are actually collinear before computation, false otherwise.
        /// </param>
        /// <param name="tolerance">Numerical tolerance for geometric computations.</param>
        /// <returns>True if the shear centre was computed successfully, false otherwise.</returns>
        public static bool ComputeShearCenter(
            PolygonGraph graph,
            out Point shearCenterGlobal,
            out Point areaCentre,
            out Point lineDirection,
            out bool hasUniformThickness,
            bool verifyCollinearity = true,
            double tolerance = 1e-10)
        {
            // The out values are set first so every early return leaves them at defaults; the
            // single-point path overwrites all four.
            shearCenterGlobal = default;
            areaCentre = default;
            lineDirection = default;
            hasUniformThickness = false;

            if (graph == null)
            {
                throw new ArgumentNullException(nameof(graph));
            }

            // An empty graph is a caller error and throws, while a graph that merely fails the
            // geometric checks below returns false.
            if (graph.Nodes.Count == 0 || graph.Edges.Count == 0)
            {
                throw new ArgumentException(
                    "Graph must contain at least one node and one edge.",
                    nameof(graph));
            }

            // Verify that the graph is collinear if requested
            if (verifyCollinearity && !graph.ArePointsCollinear(tolerance))
            {
                // With verifyCollinearity false the caller vouches for collinearity; a bent
                // section would then still get its centroid reported as the shear centre.
                return false; // Not a straight-line structure
            }

            // Compute the line direction first
            if (!TryGetLineDirection(graph, out lineDirection, tolerance))
            {
                // Single point case - treat as point on line at origin
                var singleNode = graph.Nodes.Values.First();
                // Reached when fewer than two nodes exist or every node lies within tolerance of
                // the first, so any node stands for the whole section.
                shearCenterGlobal = singleNode.Point;
                areaCentre = singleNode.Point;
                // No direction can be derived from coincident points, so the global X axis is
                // returned as a fixed placeholder to keep lineDirection normalised.
                lineDirection = new Point(1.0, 0.0, 0.0);
                hasUniformThickness = CheckUniformThickness(graph, tolerance);
                return true;
            }

            // Compute the exact centroid using contour integration
            if (!ComputeExactCentroid(graph, out areaCentre, out var totalLength, tolerance))
            {
                return false;
            }

            // The value checked is the thickness-weighted area from ComputeExactCentroid, not a
            // geometric length, so a long line with near-zero thickness also fails here.
            if (totalLength < tolerance)
            {
                // ComputeExactCentroid already rejects totalArea below tolerance, so this branch
                // is a second guard on the same value.
                return false; // Zero length line
            }

            // Check if all edges have uniform thickness
            hasUniformThickness = CheckUniformThickness(graph, tolerance);

            // For a straight-line structure the shear centre is taken at the centroid.
            shearCenterGlobal = areaCentre;
            
            return true;
        }

        /// <summary>
        /// Computes only the shear centre coordinate along the line (zeta) for a collinear polygon.
        /// </summary>
        /// <param name="graph">The polygon graph representing the cross-section or structure.</param>
        /// <param name="shearCenterCoordinateAlongLine">
        /// The coordinate of the shear centre along the straight line (zeta); always 0.
        /// </param>
        /// <param name="verifyCollinearity">
        /// True to verify that all points are actually collinear before computation.
        /// </param>
        /// <param name="tolerance">Numerical tolerance for geometric computations.</param>
        /// <returns>True if the coordinate was computed successfully, false otherwise.</returns>
        public static bool ComputeShearCenter(
            PolygonGraph graph,
            out double shearCenterCoordinateAlongLine,
            bool verifyCollinearity = true,
            double tolerance = 1e-10)
        {
            shearCenterCoordinateAlongLine = 0.0;

            // Only success or failure is propagated; the coordinate along the line stays 0 because
            // the shear centre is taken at the centroid, which is the origin of that coordinate.
            if (!ComputeShearCenter(graph, out _, out _, out _, out _, verifyCollinearity, tolerance))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Computes the exact centroid of the structure using contour integration.
        /// </summary>
        /// <param name="graph">The graph to compute centroid for.</param>
        /// <param name="centroid">The computed centroid position.</param>
        /// <param name="totalArea">The total area (thickness integrated over length) of the structure.</param>
        /// <param name="tolerance">Numerical tolerance.</param>
        /// <returns>True if centroid was computed successfully.</returns>
        private static bool ComputeExactCentroid(
            PolygonGraph graph,
            out Point centroid,
            out double totalArea,
            double tolerance)
        {
            centroid = default;
            totalArea = 0.0;

            double sumX = 0.0, sumY = 0.0, sumZ = 0.0;

            // Integrate over all edges
            foreach (var edge in graph.Edges.Values)
            {
                // Edges shorter than tolerance are skipped because tSlope and the coordinate
                // slopes divide by length.
                var length = edge.GetLength();
                if (length < tolerance)
                    continue;

                var tBeg = edge.Thickness.ThicknessAtBeg;
                var tEnd = edge.Thickness.ThicknessAtEnd;
                
                // Linear thickness: t = tBeg + tSlope * s, where s in [0,length]
                var tSlope = (tEnd - tBeg) / length;
                // Trapezoid rule, exact for linear thickness: tBeg 10, tEnd 20, length 2 gives 30.
                var tIntegral = ((tBeg + tEnd) / 2.0) * length;

                totalArea += tIntegral;

                // Integrate coordinates over the edge
                var x1 = edge.Node1.Point.X;
                var x2 = edge.Node2.Point.X;
                var y1 = edge.Node1.Point.Y;
                var y2 = edge.Node2.Point.Y;
                var z1 = edge.Node1.Point.Z;
                var z2 = edge.Node2.Point.Z;

                // Each coordinate is linear in s with slope (x2 - x1) / length, so the integral of
                // x(s)·t(s) is exact; dividing the sums by totalArea gives the thickness-weighted
                // centroid.
                sumX += ContourIntegration.IntegrateProductOfTwoLinearFunctions(x1, (x2 - x1) / length, tBeg, tSlope, length);
                sumY += ContourIntegration.IntegrateProductOfTwoLinearFunctions(y1, (y2 - y1) / length, tBeg, tSlope, length);
                sumZ += ContourIntegration.IntegrateProductOfTwoLinearFunctions(z1, (z2 - z1) / length, tBeg, tSlope, length);
            }

            // Guards the divisions below; also catches graphs whose edges were all skipped as too
            // short.
            if (totalArea < tolerance)
            {
                return false;
            }

            centroid = new Point(
                sumX / totalArea,
                sumY / totalArea,
                sumZ / totalArea);

            return true;
        }

        /// <summary>
        /// Attempts to determine the direction of a collinear graph.
        /// </summary>
        /// <param name="graph">The graph to analyze.</param>
        /// <param name="direction">The normalized direction vector if found.</param>
        /// <param name="tolerance">Numerical tolerance.</param>
        /// <returns>True if a valid direction could be determined.</returns>
        private static bool TryGetLineDirection(PolygonGraph graph, out Point direction, double tolerance)
        {
            direction = default;

            var nodes = graph.Nodes.Values.ToList();
            if (nodes.Count < 2)
            {
                return false;
            }

            // Find two distinct points
            var p0 = nodes[0].Point;
            // The direction comes from the first node found farther than tolerance from node 0; on
            // a collinear graph any such node gives the same line up to sign.
            for (int i = 1; i < nodes.Count; i++)
            {
                var distance = PointAlgorithms.Length(p0, nodes[i].Point);
                if (distance > tolerance)
                {
                    // Found a valid direction
                    var dx = nodes[i].Point.X - p0.X;
                    var dy = nodes[i].Point.Y - p0.Y;
                    var dz = nodes[i].Point.Z - p0.Z;
                    
                    direction = PointAlgorithms.Normalize(new Point(dx, dy, dz));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if all edges have uniform (constant) thickness.
        /// </summary>
        /// <param name="graph">The graph to check.</param>
        /// <param name="tolerance">Numerical tolerance.</param>
        /// <returns>True if all edges have constant thickness.</returns>
        private static bool CheckUniformThickness(PolygonGraph graph, double tolerance)
        {
            // Unreachable from ComputeShearCenter, which throws on an empty edge set, but returns
            // true so an empty set counts as uniform.
            if (graph.Edges.Count == 0)
            {
                return true;
            }

            double? referenceThickness = null;

            foreach (var edge in graph.Edges.Values)
            {
                // Check if thickness is constant along the edge
                if (Math.Abs(edge.Thickness.ThicknessAtBeg - edge.Thickness.ThicknessAtEnd) > tolerance)
                {
                    return false; // Variable thickness along edge
                }

                if (!referenceThickness.HasValue)
                {
                    // The first edge fixes the reference; later edges are compared to it, not to
                    // each other, so small differences cannot accumulate across edges.
                    referenceThickness = edge.Thickness.ThicknessAtBeg;
                }
                else if (Math.Abs(edge.Thickness.ThicknessAtBeg - referenceThickness.Value) > tolerance)
                {
                    return false; // Different thicknesses across edges
                }
            }

            return true;
        }
    }
}
