using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Engineering
{
    /// <summary>
    /// Provides functionality to compute the shear centre of a cross-section using the Trefftz method.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class implements Trefftz's method for computing the shear centre of any geometry
    /// where points are defined with straight lines between them. The method applies to any
    /// geometry, whether actually curved (arcs, circles) or straight (simple lines).
    /// </para>
    /// <para>
    /// The algorithm follows these steps:
    /// 1. Compute the cross-sectional area centre using contour integration
    /// 2. Compute principal axes orientation and moments of inertia
    /// 3. Compute the sectorial coordinate ω(s) at all nodes
    /// 4. Solve for the shear centre from the sectorial first moments
    /// </para>
    /// </remarks>
    public static class ShearCentreComputerTrefftz
    {
        /// <summary>
        /// Computes the shear centre of a structure using the Trefftz method with principal axes.
        /// </summary>
        /// <param name="graph">The polygon graph representing the cross-section or structure.</param>
        /// <param name="shearCenterCoordinateAlongPrincipalAxis1">
        /// The computed shear centre coordinate along principal axis 1.
        /// </param>
        /// <param name="shearCenterCoordinateAlongPrincipalAxis2">
        /// The computed shear centre coordinate along principal axis 2.
        /// </param>
        /// <param name="tolerance">Numerical tolerance for geometric computations.</param>
        /// <param name="forceSVD">
        /// If true, forces computation of omega values via SVD for graphs with loops.
        /// Trees (no closed loops) always use the fast deterministic algorithm.
        /// </param>
        /// <returns>True if the shear centre was computed successfully, false otherwise.</returns>
        /// <remarks>
        /// The returned coordinates are in the principal axes coordinate system relative to the area centre.
        /// The algorithm automatically chooses the omega computation method based on 
        /// whether the structure contains closed loops.
        /// </remarks>
        public static bool ComputeShearCenter(
            PolygonGraph graph,
            out double shearCenterCoordinateAlongPrincipalAxis1,
            out double shearCenterCoordinateAlongPrincipalAxis2,
            double tolerance = 1e-10,
            bool forceSVD = false)
        {
            shearCenterCoordinateAlongPrincipalAxis1 = 0.0;
            shearCenterCoordinateAlongPrincipalAxis2 = 0.0;

            if (graph == null)
            {
                throw new ArgumentNullException(nameof(graph));
            }

            if (graph.Nodes.Count == 0 || graph.Edges.Count == 0)
            {
                throw new ArgumentException(
                    "Graph must contain at least one node and one edge.",
                    nameof(graph));
            }

            // Step 1: Compute cross-sectional area centre and principal axes
            if (!graph.ComputeAreaCenterAndPrincipalAxesFullTensor(
                out double totalArea,
                out Point areaCentre,
                out Point principleAxis1,
                out Point principleAxis2,
                out Point principalAxis3,
                tolerance,
                true))
            {
                return false;
            }

            // Step 2: Compute principal moments of inertia
            if (!graph.ComputePrincipalMomentsOfInertia(
                areaCentre,
                principleAxis1,
                principleAxis2,
                out double principalInertia1,
                out double principalInertia2,
                tolerance))
            {
                return false;
            }

            // Check for invalid moments of inertia
            if (Math.Abs(principalInertia1) < tolerance || Math.Abs(principalInertia2) < tolerance)
            {
                return false;
            }

            // Determine plane normal
            var planeNormal = graph.GetPlaneNormalOrDefault(tolerance);

            // Step 3: Compute sectorial coordinate ω(s) at node points using appropriate method
            Dictionary<int, double> sectoralCoordinates;
            // A tree has one path between any two nodes, so omega from plain accumulation along
            // edges is unique; a graph with loops needs the circulation solver.
            if (graph.IsTree())
            {
                // Graph is a tree (branches but no cycles) - use deterministic traversal
                sectoralCoordinates = ComputeSectorialCoordinatesAtNodes(
                    graph,
                    areaCentre,
                    planeNormal,
                    tolerance);
            }
            else
            {
                // Graph contains loops - use the warping function solver
                sectoralCoordinates = ComputeSectorialCoordinatesWithLoops(
                    graph,
                    areaCentre,
                    planeNormal,
                    tolerance,
                    forceSVD);
            }

            // An empty result means the solver or traversal produced nothing usable, so there are
            // no values to integrate.
            if (sectoralCoordinates.Count == 0)
            {
                return false;
            }

            // Step 4: Compute integration constant to ensure sectorial coordinate integrates to zero
            var integrationConstant = ComputeIntegrationConstant(graph, sectoralCoordinates, totalArea, tolerance);

            // Apply integration constant to all sectorial coordinates
            foreach (var nodeId in sectoralCoordinates.Keys.ToList())
            {
                sectoralCoordinates[nodeId] += integrationConstant;
            }

            // Step 5: Compute first moments using the FINAL sectorial coordinates (with integration constant)
            ComputeSectorialFirstMoments(
                graph,
                areaCentre,
                principleAxis1,
                principleAxis2,
                sectoralCoordinates,
                out double Sw_eta,
                out double Sw_zeta,
                tolerance);

            // Step 6: Compute shear centre position
            shearCenterCoordinateAlongPrincipalAxis1 = Sw_zeta / principalInertia1;
            shearCenterCoordinateAlongPrincipalAxis2 = -Sw_eta / principalInertia2;

            return true;
        }

        /// <summary>
        /// Computes the shear centre of a structure using the Trefftz method.
        /// </summary>
        /// <param name="graph">
        /// The polygon graph representing the cross-section or structure.
        /// </param>
        /// <param name="shearCenter">
        /// The computed shear centre as (axis 1 coordinate, axis 2 coordinate, 0) in principal axes coordinates.
        /// </param>
        /// <param name="tolerance">
        /// Numerical tolerance for geometric computations.
        /// </param>
        /// <returns>
        /// True if the shear centre was computed successfully, false otherwise.
        /// </returns>
        public static bool ComputeShearCenter(
            PolygonGraph graph,
            out Point shearCenter,
            double tolerance = 1e-10)
        {
            shearCenter = default;

            // The principal axes are recomputed inside this call, so the coordinates refer to the
            // same axes only as long as both calls see the same graph and tolerance.
            if (!ComputeShearCenter(graph, out double principalX, out double principalY, tolerance))
            {
                return false;
            }

            // Pack the principal axes coordinates into a point
            shearCenter = new Point(principalX, principalY, 0.0);

            return true;
        }

        /// <summary>
        /// Computes the shear centre and returns it in original global coordinates.
        /// </summary>
        /// <param name="graph">
        /// The polygon graph representing the cross-section or structure.
        /// </param>
        /// <param name="shearCenterGlobal">
        /// The computed shear centre location in original global coordinates.
        /// </param>
        /// <param name="areaCentre">
        /// The cross-sectional area centre.
        /// </param>
        /// <param name="principalAxis1">
        /// First principal axis direction (local X axis).
        /// </param>
        /// <param name="principalAxis2">
        /// Second principal axis direction (local Y axis).
        /// </param>
        /// <param name="principalAxis3">
        /// Third principal axis direction (local Z axis).
        /// </param>
        /// <param name="tolerance">Numerical tolerance.</param>
        /// <returns>True if the shear centre was computed successfully, false otherwise.</returns>
        /// <remarks>
        /// This method transforms the result from principal axes coordinates back to the
        /// original global coordinate system by combining the area centre position and the principal
        /// axis directions.
        /// </remarks>
        public static bool ComputeShearCenterGlobal(
            PolygonGraph graph,
            out Point shearCenterGlobal,
            out Point areaCentre,
            out Point principalAxis1,
            out Point principalAxis2,
            out Point principalAxis3,
            double tolerance = 1e-10)
        {
            shearCenterGlobal = default;
            areaCentre = default;
            principalAxis1 = default;
            principalAxis2 = default;
            principalAxis3 = default;

            if (graph == null)
            {
                throw new ArgumentNullException(nameof(graph));
            }

            // Compute area centre and principal axes
            if (!graph.ComputeAreaCenterAndPrincipalAxesFullTensor(
                out double _,
                out areaCentre,
                out principalAxis1,
                out principalAxis2,
                out principalAxis3,
                tolerance,
                true))
            {
                return false;
            }

            // Compute shear centre in principal axes coordinates
            if (!ComputeShearCenter(graph, out double principalX, out double principalY, tolerance))
            {
                return false;
            }

            // Transform back to global coordinates
            shearCenterGlobal = new Point(
                areaCentre.X + principalX * principalAxis1.X + principalY * principalAxis2.X,
                areaCentre.Y + principalX * principalAxis1.Y + principalY * principalAxis2.Y,
                areaCentre.Z + principalX * principalAxis1.Z + principalY * principalAxis2.Z);

            return true;
        }

        /// <summary>
        /// Computes sectorial coordinates for structures containing loops.
        /// </summary>
        private static Dictionary<int, double> ComputeSectorialCoordinatesWithLoops(
            PolygonGraph graph,
            Point centroid,
            Point planeNormal,
            double tolerance,
            bool forceSVD = false)
        {
            var sectoralCoordinates = new Dictionary<int, double>();

            // Compute per-edge omega distributions and the reference translation using
            // ComputeWarpingFunctionWithLoops.
            var perEdgeStart = ShearCentreComputer.ComputeWarpingFunctionWithLoops(
                graph,
                out Point translation,
                out List<ShearCentreComputer.LoopInfo>? loopInfos,
                forceSVD);

            // A null or empty solver result propagates as an empty dictionary, which the caller
            // treats as failure.
            if (perEdgeStart == null || perEdgeStart.Count == 0)
            {
                return sectoralCoordinates;
            }

            // Collect node-level values from the per-edge results.
            // Note: values may conflict at shared nodes; the first value found for a node is kept.
            foreach (var r in perEdgeStart)
            {
                // Keeping the first value makes the result depend on the order of perEdgeStart
                // when node values differ between edges.
                if (!sectoralCoordinates.ContainsKey(r.NodeId1))
                {
                    sectoralCoordinates[r.NodeId1] = r.Omega1;
                }

                if (!sectoralCoordinates.ContainsKey(r.NodeId2))
                {
                    sectoralCoordinates[r.NodeId2] = r.Omega2;
                }
            }

            // Translate the assembled distribution to the centroid as pole: add the signed
            // out-of-plane torque for each node relative to the centroid dotted with
            // the caller-provided plane normal.
            var translateX = translation.X - centroid.X;
            var translateY = translation.Y - centroid.Y;
            var translateZ = translation.Z - centroid.Z;
            // The pole shift is skipped when the solver's reference point already coincides with
            // the centroid within tolerance.
            if (translateX * translateX + translateY * translateY + translateZ * translateZ > tolerance * tolerance)
            {
                foreach (var key in sectoralCoordinates.Keys.ToList())
                {
                    if (graph.Nodes.TryGetValue(key, out var node))
                    {
                        var rx = node.Point.X - centroid.X;
                        var ry = node.Point.Y - centroid.Y;
                        var rz = node.Point.Z - centroid.Z;

                        // cx, cy, cz form translation × r; projecting onto the plane normal gives
                        // the signed doubled-area change that moving the pole adds to omega at
                        // that node.
                        var cx = translateY * rz - translateZ * ry;
                        var cy = translateZ * rx - translateX * rz;
                        var cz = translateX * ry - translateY * rx;

                        var signedOutOfPlaneTorque = cx * planeNormal.X + cy * planeNormal.Y + cz * planeNormal.Z;

                        sectoralCoordinates[key] += signedOutOfPlaneTorque;
                    }
                }
            }

            return sectoralCoordinates;
        }

        /// <summary>
        /// Computes sectorial coordinates at node points for simple structures (no loops).
        /// </summary>
        /// <param name="graph">The graph to compute sectorial coordinates for.</param>
        /// <param name="centroid">The structure's area centre.</param>
        /// <param name="planeNormal">The normal of the plane that the structure lies in.</param>
        /// <param name="tolerance">Numerical tolerance.</param>
        /// <returns>Dictionary mapping node IDs to their sectorial coordinates.</returns>
        private static Dictionary<int, double> ComputeSectorialCoordinatesAtNodes(
            PolygonGraph graph,
            Point centroid,
            Point planeNormal,
            double tolerance)
        {
            var sectoralCoordinates = new Dictionary<int, double>();
            // visitedEdges is shared across components, so an edge is walked once overall even if
            // components overlapped.
            var visitedEdges = new HashSet<int>();

            // Find all connected components
            var components = graph.GetConnectedComponents();

            foreach (var component in components)
            {
                // Choose a start node for this component
                // Prefer endpoints (nodes with only 1 edge), otherwise a junction (more than 2 edges)
                var startNode = component.FirstOrDefault(n => n.Edges.Count == 1)
                                ?? component.FirstOrDefault(n => n.Edges.Count > 2)
                                ?? component[0]; // Fall back to first node if no endpoint or junction found

                // The traversal reads the current node's omega first, so the start node must be
                // seeded before the walk.
                sectoralCoordinates[startNode.NodeId] = 0.0;

                // Use non-recursive traversal
                TraverseAndComputeSectorialCoordinatesNonRecursive(
                    startNode,
                    centroid,
                    planeNormal,
                    visitedEdges,
                    sectoralCoordinates,
                    tolerance);
            }

            return sectoralCoordinates;
        }

        /// <summary>
        /// Traverses the graph and computes sectorial coordinates at nodes using a non-recursive stack-based approach.
        /// </summary>
        /// <remarks>
        /// This method applies whether points are connected by straight lines or arcs.
        /// The only requirement is that points are given in sequence and linked by edges.
        /// It tracks visited edges and uses a stack to simulate the branching
        /// and backtracking path that would occur with recursion.
        /// </remarks>
        private static void TraverseAndComputeSectorialCoordinatesNonRecursive(
            PolygonNode startNode,
            Point centroid,
            Point planeNormal,
            HashSet<int> visitedEdges,
            Dictionary<int, double> sectoralCoordinates,
            double tolerance)
        {
            // Stack to track nodes and their associated edge enumerators
            // This simulates the recursive call stack without actual recursion
            var stack = new Stack<(PolygonNode Node, IEnumerator<PolygonEdge> EdgeEnumerator)>();
            stack.Push((startNode, startNode.Edges.GetEnumerator()));

            while (stack.Count > 0)
            {
                var (currentNode, edgeEnumerator) = stack.Peek();
                // Every pushed node already has an entry, either seeded or set on first reach, so
                // this lookup cannot miss.
                var currentOmega = sectoralCoordinates[currentNode.NodeId];

                // Try to move to next edge for current node
                if (edgeEnumerator.MoveNext())
                {
                    var edge = edgeEnumerator.Current;

                    if (!visitedEdges.Contains(edge.EdgeId))
                    {
                        visitedEdges.Add(edge.EdgeId);

                        var otherNode = edge.GetOtherNode(currentNode);
                        if (otherNode != null)
                        {
                            var edgeLength = edge.GetLength();
                            // Zero-length edges are marked visited but not followed, so a node
                            // reached only through such an edge gets no omega and later counts as
                            // 0.
                            if (edgeLength >= tolerance)
                            {
                                var perpDistance = ComputeSignedPerpendicularDistance(
                                    centroid,
                                    currentNode.Point,
                                    otherNode.Point,
                                    planeNormal,
                                    tolerance);

                                // Signed distance times length is twice the triangle area swept
                                // from the centroid, the increment of omega along this edge; the
                                // sign follows planeNormal and the walk direction.
                                var distanceTimesLength = perpDistance * edgeLength;
                                var newOmega = currentOmega + distanceTimesLength;

                                // The same node can be reached from multiple paths.
                                // We preserve the FIRST computed omega value for each node rather than overwriting it.
                                if (!sectoralCoordinates.ContainsKey(otherNode.NodeId))
                                {
                                    sectoralCoordinates[otherNode.NodeId] = newOmega;
                                }

                                // Push the new node onto the stack with its edge enumerator
                                // This effectively recurses to the next node
                                stack.Push((otherNode, otherNode.Edges.GetEnumerator()));
                            }
                        }
                    }
                }
                else
                {
                    // No more edges for current node, backtrack by popping from stack
                    edgeEnumerator.Dispose();
                    stack.Pop();
                }
            }
        }

        /// <summary>
        /// Computes the signed perpendicular distance from a reference point to the line through a segment.
        /// </summary>
        private static double ComputeSignedPerpendicularDistance(
            Point referencePoint,
            Point fromNode,
            Point toNode,
            Point planeNormal,
            double tolerance)
        {
            var segmentVector = new Point(
                toNode.X - fromNode.X,
                toNode.Y - fromNode.Y,
                toNode.Z - fromNode.Z);

            var segmentLength = Math.Sqrt(
                segmentVector.X * segmentVector.X +
                segmentVector.Y * segmentVector.Y +
                segmentVector.Z * segmentVector.Z);

            if (segmentLength < tolerance)
            {
                return 0.0;
            }

            // The midpoint is used only as a point on the segment's line; any point on that line
            // gives the same cross product with the segment.
            var midpoint = new Point(
                (fromNode.X + toNode.X) / 2.0,
                (fromNode.Y + toNode.Y) / 2.0,
                (fromNode.Z + toNode.Z) / 2.0);

            var toMidpoint = new Point(
                midpoint.X - referencePoint.X,
                midpoint.Y - referencePoint.Y,
                midpoint.Z - referencePoint.Z);

            var cx = toMidpoint.Y * segmentVector.Z - toMidpoint.Z * segmentVector.Y;
            var cy = toMidpoint.Z * segmentVector.X - toMidpoint.X * segmentVector.Z;
            var cz = toMidpoint.X * segmentVector.Y - toMidpoint.Y * segmentVector.X;

            // Projecting (midpoint - reference) × segment onto the normal gives the signed
            // perpendicular distance times segment length; dividing by length leaves the distance.
            // Reference at origin, segment (1,0,0)→(1,2,0), normal +Z: (1,1,0)×(0,2,0) = (0,0,2),
            // result 2/2 = 1.
            var signedCrossProduct = cx * planeNormal.X + cy * planeNormal.Y + cz * planeNormal.Z;

            return signedCrossProduct / segmentLength;
        }

        /// <summary>
        /// Computes the integration constant for the sectorial coordinate.
        /// </summary>
        private static double ComputeIntegrationConstant(
            PolygonGraph graph,
            Dictionary<int, double> sectoralCoordinates,
            double totalArea,
            double tolerance)
        {
            // A non-positive or tiny area leaves omega unshifted rather than dividing by it.
            if (totalArea <= tolerance)
            {
                return 0.0;
            }

            double sumOmegaT = 0.0;

            // Sort edges by EdgeId to ensure deterministic integration order
            foreach (var edge in graph.Edges.Values.OrderBy(e => e.EdgeId))
            {
                var length = edge.GetLength();
                if (length < tolerance)
                    continue;

                // Nodes without a value, for example those reached only by skipped edges, count as
                // omega 0.
                var omega1 = sectoralCoordinates.TryGetValue(edge.Node1.NodeId, out var o1) ? o1 : 0.0;
                var omega2 = sectoralCoordinates.TryGetValue(edge.Node2.NodeId, out var o2) ? o2 : 0.0;

                var tBeg = edge.Thickness.ThicknessAtBeg;
                var tEnd = edge.Thickness.ThicknessAtEnd;

                sumOmegaT += ContourIntegration.IntegrateProductOfTwoLinearFunctions(
                    omega1,
                    (omega2 - omega1) / length,
                    tBeg,
                    (tEnd - tBeg) / length,
                    length);
            }

            // The constant C satisfies ∫(omega + C)t ds = 0, so C = -∫omega·t ds / A.
            return -sumOmegaT / totalArea;
        }

        /// <summary>
        /// Computes the first moments of the sectorial coordinate around principal axes using contour integration.
        /// </summary>
        private static void ComputeSectorialFirstMoments(
            PolygonGraph graph,
            Point areaCentre,
            Point principalAxis1,
            Point principalAxis2,
            Dictionary<int, double> sectoralCoordinates,
            out double Sw_eta,
            out double Sw_zeta,
            double tolerance)
        {
            Sw_eta = 0.0;
            Sw_zeta = 0.0;

            // Sort edges by EdgeId to ensure deterministic integration order
            foreach (var edge in graph.Edges.Values.OrderBy(e => e.EdgeId))
            {
                var length = edge.GetLength();
                if (length < tolerance)
                    continue;

                var local1 = new Point(
                    edge.Node1.Point.X - areaCentre.X,
                    edge.Node1.Point.Y - areaCentre.Y,
                    edge.Node1.Point.Z - areaCentre.Z);

                var local2 = new Point(
                    edge.Node2.Point.X - areaCentre.X,
                    edge.Node2.Point.Y - areaCentre.Y,
                    edge.Node2.Point.Z - areaCentre.Z);

                // Node positions are projected onto the principal axes relative to the area
                // centre, so the coordinates are centroidal, as the shear-centre formula needs.
                var eta1 = PointAlgorithms.DotProduct(local1, principalAxis1);
                var zeta1 = PointAlgorithms.DotProduct(local1, principalAxis2);
                var eta2 = PointAlgorithms.DotProduct(local2, principalAxis1);
                var zeta2 = PointAlgorithms.DotProduct(local2, principalAxis2);

                var omega1 = sectoralCoordinates.TryGetValue(edge.Node1.NodeId, out var o1) ? o1 : 0.0;
                var omega2 = sectoralCoordinates.TryGetValue(edge.Node2.NodeId, out var o2) ? o2 : 0.0;

                var t0 = edge.Thickness.ThicknessAtBeg;
                var tSlope = (edge.Thickness.ThicknessAtEnd - t0) / length;
                var omegaSlope = (omega2 - omega1) / length;
                var etaSlopeParam = (eta2 - eta1) / length;
                var zetaSlopeParam = (zeta2 - zeta1) / length;

                // omega(s) * eta(s) * t(s)
                Sw_eta += ContourIntegration.IntegrateProductOfThreeLinearFunctions(
                    eta1,
                    etaSlopeParam,
                    omega1,
                    omegaSlope,
                    t0,
                    tSlope,
                    length);

                // omega(s) * zeta(s) * t(s)
                Sw_zeta += ContourIntegration.IntegrateProductOfThreeLinearFunctions(
                    zeta1,
                    zetaSlopeParam,
                    omega1,
                    omegaSlope,
                    t0,
                    tSlope,
                    length);
            }
        }
    }
}
