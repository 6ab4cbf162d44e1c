using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MathNet.Numerics.LinearAlgebra;


namespace MELVENIX.Sesam.Sif.Engineering
{

    /// <summary>
    /// Provides methods for computing the warping function in thin-walled closed or open sections.
    /// </summary>
    /// <remarks>
    /// Public API methods in this class use consistent terminology:
    /// <list type="bullet">
    /// <item><description><paramref name="referencePoint"/> - a node or point from which the perpendicular distance is measured</description></item>
    /// <item><description><paramref name="lineStartPoint"/> and <paramref name="lineEndPoint"/> - the endpoints defining the line segment (edge) for which the perpendicular distance is computed</description></item>
    /// </list>
    /// </remarks>
    public static class ShearCentreComputer
    {
        public enum ShearCentreMethod
        {
            Vlasov,
            Trefftz
        }

        /// <summary>
        /// Choice of linear solver for the coupled r̄ system of multi-cell sections.
        /// </summary>
        private enum LinearSolverOption
        {
            LU = 0,
            SVD = 1,
            ForceSVD = 2
        }

        /// <summary>
        /// Represents the result of warping function computation for a single edge.
        /// </summary>
        public class WarpingFunctionResult
        {
            /// <summary>
            /// The unique identifier of the edge.
            /// </summary>
            public int EdgeId { get; set; }

            /// <summary>
            /// The unique identifier of the first node of the edge.
            /// </summary>
            public int NodeId1 { get; set; }

            /// <summary>
            /// The unique identifier of the second node of the edge.
            /// </summary>
            public int NodeId2 { get; set; }

            /// <summary>
            /// The warping function value at the first node: omega0(s1).
            /// </summary>
            public double Omega1 { get; set; }

            /// <summary>
            /// The warping function value at the second node: omega0(s2).
            /// </summary>
            public double Omega2 { get; set; }

            /// <summary>
            /// The 3D coordinate of the first node.
            /// </summary>
            public Point Node1Point { get; set; }

            /// <summary>
            /// The 3D coordinate of the second node.
            /// </summary>
            public Point Node2Point { get; set; }
        }

        /// <summary>
        /// Represents information about a loop (cell) detected in the graph.
        /// </summary>
        public class LoopInfo
        {
            /// <summary>
            /// Unique index of the loop.
            /// </summary>
            public int LoopIndex { get; set; }

            /// <summary>
            /// The enclosed area of the loop (Ω).
            /// </summary>
            public double EnclosedArea { get; set; }

            /// <summary>
            /// The line integral r̄ of the warping function around the loop.
            /// This value appears on the right side of equations (3.30)-(3.31)
            /// and is used to ensure warping continuity in multi-cell geometries.
            /// </summary>
            public double RBar { get; set; }

            /// <summary>
            /// List of edges that form this loop.
            /// </summary>
            public List<PolygonEdge> Edges { get; set; } = new List<PolygonEdge>();

            /// <summary>
            /// Ordered list of node IDs in traversal order around the loop.
            /// </summary>
            public List<int> OrderedNodeIds { get; set; } = new List<int>();
        }

        /// <summary>
        /// Unified method for computing shear center with automatic cross-section type detection.
        /// Automatically routes to straight-line or curved (multi-node) computation based on point geometry.
        /// </summary>
        /// <param name="graph">The polygon graph representing the cross-section.</param>
        /// <param name="shearCenterGlobal">Output: shear center as global 3D point.</param>
        /// <param name="areaCentre">Output: area center (centroid) as global 3D point.</param>
        /// <param name="principalAxis1">Output: first principal axis direction.</param>
        /// <param name="principalAxis2">Output: second principal axis direction.</param>
        /// <param name="principalAxis3">Output: third principal axis direction (normal to plane or along line).</param>
        /// <param name="isCollinear">Output: true if cross-section is straight-line, false if curved.</param>
        /// <param name="method">The shear center method to use (default: Vlasov).</param>
        /// <param name="tolerance">Geometric tolerance (default: 1e-10).</param>
        /// <returns>True if computation succeeded.</returns>
        public static bool ComputeShearCenterUnified(
            PolygonGraph graph,
            out Point shearCenterGlobal,
            out Point areaCentre,
            out Point principalAxis1,
            out Point principalAxis2,
            out Point principalAxis3,
            out bool isCollinear,
            ShearCentreMethod method = ShearCentreMethod.Vlasov,
            double tolerance = 1e-10)
        {
            shearCenterGlobal = default;
            areaCentre = default;
            principalAxis1 = default;
            principalAxis2 = default;
            principalAxis3 = default;
            isCollinear = false;

            if (graph == null)
                throw new ArgumentNullException(nameof(graph));

            if (graph.Nodes.Count == 0 || graph.Edges.Count == 0)
                throw new ArgumentException("Graph must contain at least one node and one edge.", nameof(graph));

            // Detect if cross-section is straight-line or curved
            bool isStraightLine = graph.ArePointsCollinear(tolerance);
            isCollinear = isStraightLine;

            // For collinear sections the method argument is ignored, and only areaCentre and the
            // shear centre are filled. The principal axis outputs stay default.
            if (isStraightLine)
            {
                // Route to straight-line computation (line integration for Vlasov, same for Trefftz)
                return ShearCentreComputerStraightLine.ComputeShearCenter(
                    graph,
                    out shearCenterGlobal,
                    out areaCentre,
                    out Point principalAxis,
                    out bool isCollinearFromStraightLine,
                    tolerance: tolerance);
            }
            else
            {
                // Route to curved cross-section computation
                bool result;

                if (method == ShearCentreMethod.Trefftz)
                {
                    result = ShearCentreComputerTrefftz.ComputeShearCenterGlobal(
                        graph,
                        out shearCenterGlobal,
                        out areaCentre,
                        out principalAxis1,
                        out principalAxis2,
                        out principalAxis3,
                        tolerance);
                }
                else // ShearCentreMethod.Vlasov
                {
                    result = ShearCentreComputer.ComputeShearCenterGlobal(
                        graph,
                        out shearCenterGlobal,
                        out areaCentre,
                        out principalAxis1,
                        out principalAxis2,
                        out principalAxis3,
                        tolerance);
                }

                return result;
            }
        }

        /// <summary>
        /// Computes the shear center coordinates using the Vlasov method with full tensor diagonalization.
        /// Works correctly for arbitrarily-oriented planar cross-sections (e.g., rotated around global z-axis).
        /// </summary>
        /// <param name="graph">The polygon graph representing the cross-section.</param>
        /// <param name="shearCenterCoordinateAlongPrincipalAxis1">Output: Shear center coordinate along principal axis 1 (local x1).</param>
        /// <param name="shearCenterCoordinateAlongPrincipalAxis2">Output: Shear center coordinate along principal axis 2 (local x2).</param>
        /// <param name="tolerance">Geometric tolerance (default: 1e-10).</param>
        /// <param name="forceSVD">If true, always use SVD for the multi-cell r̄ system; otherwise use smart fallback.</param>
        /// <returns>True if computation succeeded, false otherwise.</returns>
        public static bool ComputeShearCenter(
            PolygonGraph graph,
            out double shearCenterCoordinateAlongPrincipalAxis1,
            out double shearCenterCoordinateAlongPrincipalAxis2,
            double tolerance = 1e-10,
            bool forceSVD = false)
        {
            shearCenterCoordinateAlongPrincipalAxis1 = 0;
            shearCenterCoordinateAlongPrincipalAxis2 = 0;

            if (graph == null)
                throw new ArgumentNullException(nameof(graph));

            if (graph.Nodes.Count == 0 || graph.Edges.Count == 0)
                throw new ArgumentException("Graph must contain at least one node and one edge.", nameof(graph));

            // Step 1: Get area center and principal axes (works for arbitrarily-oriented planar sections)
            double totalArea;
            Point areaCentre, principal1, principal2, normal;

            if (!graph.ComputeAreaCenterAndPrincipalAxesFullTensor(out totalArea, out areaCentre, out principal1, out principal2, out normal, tolerance, true))
                return false;

            // Step 2: Get principal moments of inertia
            double I11, I22;
            if (!graph.ComputePrincipalMomentsOfInertia(areaCentre, principal1, principal2, out I11, out I22, tolerance))
                return false;

            // Zero principal moments would make the divisions in step 7 blow up, so this returns
            // false instead.
            if (Math.Abs(I11) < tolerance || Math.Abs(I22) < tolerance)
                return false;

            // Step 3: Compute warping functions with multi-cell correction if needed
            List<WarpingFunctionResult> warpingResults;
            Point referencePoint;

            // Tree sections use the plain warping function. Any cycle goes through the
            // r̄-corrected traversal.
            if (graph.IsTree())
            {
                // Single cell or tree-like structure - use standard method
                warpingResults = ComputeWarpingFunction(graph, out referencePoint, tolerance);
            }
            else
            {
                // Multi-cell detected - use corrected method with r̄ values
                List<LoopInfo> loopInfos;
                // The tolerance argument is not passed here, so the loop path uses its default of
                // 1e-10.
                warpingResults = ComputeWarpingFunctionWithLoops(graph, out referencePoint, out loopInfos, forceSVD);
            }

            if (warpingResults == null || warpingResults.Count == 0)
                return false;

            // Step 4: Compute integration constant
            // The integration constant c = -1/A * Σᵢ ∫(ωᵢ · Φ ds) ensures ∫(ω · Φ ds) = 0 over the section
            double integrationConstant = ComputeIntegrationConstant(warpingResults, graph, totalArea, tolerance);
            ApplyIntegrationConstant(warpingResults, integrationConstant);

            // Step 5: Compute warping moments in local coordinates
            double integralOmegaAlongPrincipal1, integralOmegaAlongPrincipal2;
            if (!ComputeWarpingMoments(warpingResults, graph, areaCentre, principal1, principal2, out integralOmegaAlongPrincipal1, out integralOmegaAlongPrincipal2, tolerance))
                return false;

            // Step 6: Compute reference point relative to area centre in local coordinates
            Point referenceRelativeAreaCentre = new Point(
                referencePoint.X - areaCentre.X,
                referencePoint.Y - areaCentre.Y,
                referencePoint.Z - areaCentre.Z);

            double refPointLocalX1 = PointAlgorithms.DotProduct(referenceRelativeAreaCentre, principal1);
            double refPointLocalX2 = PointAlgorithms.DotProduct(referenceRelativeAreaCentre, principal2);

            // Step 7: Apply Vlasov formulas to compute shear center in LOCAL coordinates
            //   x10 = x1P + (1/I₁₁) ∫(ω·x₂·Φ ds)   -- Equation (3.55)
            //   x20 = x2P - (1/I₂₂) ∫(ω·x₁·Φ ds)   -- Equation (3.56)

            shearCenterCoordinateAlongPrincipalAxis1 = refPointLocalX1 + integralOmegaAlongPrincipal2 / I11;
            shearCenterCoordinateAlongPrincipalAxis2 = refPointLocalX2 - integralOmegaAlongPrincipal1 / I22;

            return true;
        }

        /// <summary>
        /// Computes the shear center coordinates as a Point in local coordinates.
        /// </summary>
        /// <param name="graph">The polygon graph.</param>
        /// <param name="shearCenter">Output: Shear center as Point (in local coordinates).</param>
        /// <param name="tolerance">Geometric tolerance.</param>
        /// <param name="forceSVD">If true, always use SVD.</param>
        /// <returns>True if successful.</returns>
        public static bool ComputeShearCenter(
            PolygonGraph graph,
            out Point shearCenter,
            double tolerance = 1e-10,
            bool forceSVD = false)
        {
            shearCenter = new Point();
            double coordX1, coordX2;

            bool success = ComputeShearCenter(graph, out coordX1, out coordX2, tolerance, forceSVD);

            if (success)
            {
                shearCenter = new Point(coordX1, coordX2, 0);
            }

            return success;
        }

        /// <summary>
        /// Computes the shear center in GLOBAL coordinates.
        /// Transforms from local principal axes to global coordinates.
        /// </summary>
        /// <param name="graph">The polygon graph.</param>
        /// <param name="shearCenterGlobal">Output: Shear center in global 3D coordinates.</param>
        /// <param name="areaCentre">Output: Area center (centroid) in global coordinates.</param>
        /// <param name="principalAxis1">Output: First principal axis direction.</param>
        /// <param name="principalAxis2">Output: Second principal axis direction.</param>
        /// <param name="principalAxis3">Output: Third principal axis direction (normal to plane).</param>
        /// <param name="tolerance">Geometric tolerance.</param>
        /// <returns>True if successful.</returns>
        public static bool ComputeShearCenterGlobal(
            PolygonGraph graph,
            out Point shearCenterGlobal,
            out Point areaCentre,
            out Point principalAxis1,
            out Point principalAxis2,
            out Point principalAxis3,
            double tolerance = 1e-10)
        {
            shearCenterGlobal = new Point();
            areaCentre = new Point();
            principalAxis1 = new Point();
            principalAxis2 = new Point();
            principalAxis3 = new Point();

            if (graph == null)
                throw new ArgumentNullException(nameof(graph));

            // Step 1: Get area centre, principal axes and local shear center coordinates
            double totalArea;
            // These axes must match the ones used inside ComputeShearCenter for the local
            // coordinates to map back correctly.
            if (!graph.ComputeAreaCenterAndPrincipalAxesFullTensor(out totalArea, out areaCentre, out principalAxis1, out principalAxis2, out principalAxis3, tolerance, numericallyStable: true))
                return false;

            double shearLocalX1, shearLocalX2;
            if (!ComputeShearCenter(graph, out shearLocalX1, out shearLocalX2, tolerance, forceSVD: false))
                return false;

            // Step 2: Transform from local coordinates to global
            // global = areaCentre + shearLocalX1 * principal1 + shearLocalX2 * principal2
            shearCenterGlobal = new Point(
                areaCentre.X + shearLocalX1 * principalAxis1.X + shearLocalX2 * principalAxis2.X,
                areaCentre.Y + shearLocalX1 * principalAxis1.Y + shearLocalX2 * principalAxis2.Y,
                areaCentre.Z + shearLocalX1 * principalAxis1.Z + shearLocalX2 * principalAxis2.Z
            );

            return true;
        }

        /// <summary>
        /// Computes the warping function for all edges in the graph using a pure Vlasov method.
        /// Traverses the graph using DFS and assigns warping function values at each node.
        /// </summary>
        /// <param name="graph">The polygon graph with thickness assigned to edges.</param>
        /// <param name="referencePoint">Output: the reference point selected for computation.</param>
        /// <param name="tolerance">Geometric tolerance for collinearity detection (default: 1e-10).</param>
        /// <returns>List of WarpingFunctionResult for all edges.</returns>
        public static List<WarpingFunctionResult> ComputeWarpingFunction(
            PolygonGraph graph,
            out Point referencePoint,
            double tolerance = 1e-10)
        {
            if (graph == null)
                throw new ArgumentNullException(nameof(graph));

            if (graph.Nodes.Count == 0 || graph.Edges.Count == 0)
                throw new ArgumentException("Graph must contain at least one node and one edge.", nameof(graph));

            var results = new List<WarpingFunctionResult>();

            // Step 1: Select a reference point for DFS traversal
            referencePoint = SelectReferencePoint(graph);

            var planeNormal = graph.GetPlaneNormalOrDefault(tolerance);

            // Step 2: Process each connected component
            var connectedComponents = graph.GetConnectedComponents();

            foreach (var component in connectedComponents)
            {
                // Find a leaf node (degree 1) as starting point, or use first node if none exists
                var startNode = component.FirstOrDefault(n => n.Edges.Count == 1) ?? component[0];

                // Traverse this component
                var componentResults = ComputeWarpingFunctionDFS(startNode, referencePoint, planeNormal, tolerance);
                results.AddRange(componentResults);
            }

            return results;
        }

        /// <summary>
        /// Selects a good reference point for DFS traversal.
        /// Priority: highest-degree node
        /// </summary>
        private static Point SelectReferencePoint(PolygonGraph graph)
        {
            // In general, we will have one edge (to the area) connected to the selected point
            // If there are several of the same structrure, choose the one with the highest degree (several connections)
            // If the structure is a simple triangle, we will get the same result for all connections.

            PolygonNode selectedNode = null;
            int maxDegree = 0;

            // Find the node with highest degree
            foreach (var node in graph.Nodes.Values)
            {
                if (node.Edges.Count > maxDegree)
                {
                    maxDegree = node.Edges.Count;
                    selectedNode = node;
                }
            }

            // Fallback: return first node if no good reference found
            return selectedNode?.Point ?? graph.Nodes.Values.First().Point;
        }

        /// <summary>
        /// Performs DFS traversal from a starting node to compute warping function for all edges in the connected component.
        /// </summary>
        private static List<WarpingFunctionResult> ComputeWarpingFunctionDFS(
            PolygonNode startNode,
            Point referencePoint,
            Point planeNormal,
            double tolerance)
        {
            var results = new List<WarpingFunctionResult>();
            var visitedEdges = new HashSet<int>();

            // Dictionary to store warping function values at nodes
            var nodeOmegaValues = new Dictionary<int, double>();

            // Start the root with zero value warping function  
            nodeOmegaValues[startNode.NodeId] = 0.0;

            // Use iterative DFS to avoid stack overflow on large structures
            ComputeWarpingFunctionDFSNonRecursive(
                startNode,
                referencePoint,
                planeNormal,
                visitedEdges,
                nodeOmegaValues,
                results,
                tolerance);

            return results;
        }

        /// <summary>
        /// Non-recursive version of DFS traversal using an explicit stack to prevent stack overflow on large structures.
        /// </summary>
        private static void ComputeWarpingFunctionDFSNonRecursive(
            PolygonNode startNode,
            Point referencePoint,
            Point planeNormal,
            HashSet<int> visitedEdges,
            Dictionary<int, double> nodeOmegaValues,
            List<WarpingFunctionResult> results,
            double tolerance)
        {
            // Verify start node is in the dictionary
            if (!nodeOmegaValues.ContainsKey(startNode.NodeId))
                throw new InvalidOperationException($"Node {startNode.NodeId} does not have a warping function value assigned.");

            // Use an explicit stack to track work items
            // Each stack item contains the node and an enumerator over its edges
            var stack = new Stack<(PolygonNode node, IEnumerator<PolygonEdge> edgeEnumerator)>();
            stack.Push((startNode, startNode.Edges.GetEnumerator()));

            while (stack.Count > 0)
            {
                // Peek at the top work item WITHOUT popping it
                // The enumerator maintains its own position state between iterations
                var (currentNode, edgeEnumerator) = stack.Peek();

                // Get the warping function value at current node
                double omegaAtCurrent = nodeOmegaValues[currentNode.NodeId];

                // Advance to the next edge in the enumerator
                if (edgeEnumerator.MoveNext())
                {
                    // There is another edge to process
                    var edge = edgeEnumerator.Current;

                    // Each edge is marked before its far node is pushed, so a cycle cannot send
                    // the traversal back along the same edge.
                    if (visitedEdges.Contains(edge.EdgeId))
                        continue;  // Skip this edge and try the next one

                    // Process this edge
                    visitedEdges.Add(edge.EdgeId);

                    PolygonNode otherNode = edge.GetOtherNode(currentNode);
                    if (otherNode == null)
                        continue;  // This shouldn't happen, but be defensive

                    // Skip zero-length edges
                    double edgeLength = edge.GetLength();
                    // This check comes before the distance call, which throws for an edge whose
                    // ends coincide.
                    if (edgeLength < tolerance)
                        continue;

                    // Calculate the orthogonal distance from reference point to this edge
                    double orthogonalDistance = ComputeOrthogonalDistanceToLine(
                        referencePoint,
                        edge.Node1.Point,
                        edge.Node2.Point);

                    // Compute unsigned omega update
                    double omegaUpdate = orthogonalDistance * edgeLength;

                    // Apply the orientation sign from the original formula
                    Point edge1ToReference = new Point(
                        (edge.Node1.Point.X + edge.Node2.Point.X) / 2 - referencePoint.X,
                        (edge.Node1.Point.Y + edge.Node2.Point.Y) / 2 - referencePoint.Y,
                        (edge.Node1.Point.Z + edge.Node2.Point.Z) / 2 - referencePoint.Z
                    );

                    Point edgeDirection = new Point(
                        otherNode.Point.X - currentNode.Point.X,
                        otherNode.Point.Y - currentNode.Point.Y,
                        otherNode.Point.Z - currentNode.Point.Z
                    );

                    // The sign comes from the cross product of (midpoint - reference) and the
                    // traversal direction, projected on the plane normal. Reversing the walk over
                    // an edge therefore reverses the sign of its increment.
                    Point crossProduct = PointAlgorithms.CrossProduct(edge1ToReference, edgeDirection);
                    double orientationSign = DetermineOrientationSign(crossProduct, planeNormal, tolerance);

                    omegaUpdate *= orientationSign;

                    // Increment the warping function value at the new node
                    double omegaAtOther = omegaAtCurrent + omegaUpdate;

                    // Store the warping function value at the new node
                    if (!nodeOmegaValues.ContainsKey(otherNode.NodeId))
                    {
                        // The first value reached at a node is kept. When a loop closes back onto
                        // a visited node the stored value is not overwritten, so the result for
                        // that closing edge reads both ends from the dictionary.
                        nodeOmegaValues[otherNode.NodeId] = omegaAtOther;
                    }

                    // Create result for this edge
                    var result = new WarpingFunctionResult
                    {
                        EdgeId = edge.EdgeId,
                        NodeId1 = edge.Node1.NodeId,
                        NodeId2 = edge.Node2.NodeId,
                        Omega1 = nodeOmegaValues[edge.Node1.NodeId],
                        Omega2 = nodeOmegaValues[edge.Node2.NodeId],
                        Node1Point = edge.Node1.Point,
                        Node2Point = edge.Node2.Point
                    };

                    results.Add(result);

                    // Push the next node to the stack
                    // This will process it with its own edge enumerator
                    stack.Push((otherNode, otherNode.Edges.GetEnumerator()));
                }
                else
                {
                    // No more edges to process for current node - this enumerator is complete
                    edgeEnumerator.Dispose();
                    stack.Pop();
                    // Continue to process other items in the stack
                }
            }
        }

        /// <summary>
        /// Determines the orientation sign for computing the warping function increment.
        /// </summary>
        private static double DetermineOrientationSign(Point crossProduct, Point planeNormal, double tolerance)
        {
            double dotProduct = PointAlgorithms.DotProduct(crossProduct, planeNormal);

            // A reference point on the edge's own line gives a zero cross product. Its distance is
            // then 0 as well, so choosing +1 leaves the increment unchanged.
            if (Math.Abs(dotProduct) < tolerance)
            {
                return 1.0;  // Degenerate case: default to positive
            }

            return dotProduct > 0 ? 1.0 : -1.0;
        }

        /// <summary>
        /// Computes the warping moment integrals for shear center calculation.
        /// Returns the section integrals of the warping function multiplied by the coordinates of the principal axes:
        ///   integralOmegaAlongAxis1 = ∫ω(s)·x₁(s)·Φ(s)ds
        ///   integralOmegaAlongAxis2 = ∫ω(s)·x₂(s)·Φ(s)ds
        /// where x₁(s) = r(s)·first principal axis, x₂(s) = r(s)·second principal axis.
        /// All coordinates expressed in global maintaining the correct sequence of x1,x2,x3 as a right-handed system.
        /// Values are in consistent length units (e.g., m, mm).
        /// </summary>
        /// <param name="warpingResults">Warping function results from ComputeWarpingFunction.</param>
        /// <param name="graph">The polygon graph (contains node coordinates).</param>
        /// <param name="areaCentre">The area center (centroid) in global coordinates.</param>
        /// <param name="principalAxis1">First principal axis direction in global coordinates (should be normalized).</param>
        /// <param name="principalAxis2">Second principal axis direction in global coordinates (should be normalized).</param>
        /// <param name="integralOmegaAlongAxis1">Output: ∫ω(s)·x₁(s)·Φ(s)ds where values are in consistent length units (e.g., mm or m).</param>
        /// <param name="integralOmegaAlongAxis2">Output: ∫ω(s)·x₂(s)·Φ(s)ds where values are in consistent length units (e.g., mm or m).</param>
        /// <returns>True when the integrals have been accumulated.</returns>
        public static bool ComputeWarpingMoments(
            List<WarpingFunctionResult> warpingResults,
            PolygonGraph graph,
            Point areaCentre,
            Point principalAxis1,
            Point principalAxis2,
            out double integralOmegaAlongAxis1,
            out double integralOmegaAlongAxis2,
            double tolerance = 1e-10)
        {
            integralOmegaAlongAxis1 = 0.0;
            integralOmegaAlongAxis2 = 0.0;

            if (warpingResults == null)
                throw new ArgumentNullException(nameof(warpingResults));
            if (graph == null)
                throw new ArgumentNullException(nameof(graph));

            // Normalize principal axes
            var principalAxis1Normalized = PointAlgorithms.Normalize(principalAxis1);
            var principalAxis2Normalized = PointAlgorithms.Normalize(principalAxis2);

            // For each edge, compute the integrals using exact analytical formulas
            foreach (var result in warpingResults)
            {
                // Results whose edge ID is not in the graph are skipped silently.
                if (!graph.Edges.TryGetValue(result.EdgeId, out PolygonEdge edge))
                    continue;

                double lengthOfSegment = edge.GetLength();
                if (lengthOfSegment < tolerance)
                    continue;

                // Get warping function values at node points
                double warpingOmegaAtNode1 = result.Omega1;
                double warpingOmegaAtNode2 = result.Omega2;

                // Get thickness at ends
                double thicknessAtNode1 = edge.Thickness.ThicknessAtBeg;
                double thicknessAtNode2 = edge.Thickness.ThicknessAtEnd;

                // Calculate coordinates relative to area center
                Point coordNode1RelativeToCentre = new Point(
                    edge.Node1.Point.X - areaCentre.X,
                    edge.Node1.Point.Y - areaCentre.Y,
                    edge.Node1.Point.Z - areaCentre.Z);

                Point coordNode2RelativeToCentre = new Point(
                    edge.Node2.Point.X - areaCentre.X,
                    edge.Node2.Point.Y - areaCentre.Y,
                    edge.Node2.Point.Z - areaCentre.Z);

                // Extract coordinates along principal axes (global coordinates)
                double coordAlongAxis1AtNode1 = PointAlgorithms.DotProduct(coordNode1RelativeToCentre, principalAxis1Normalized);
                double coordAlongAxis2AtNode1 = PointAlgorithms.DotProduct(coordNode1RelativeToCentre, principalAxis2Normalized);
                double coordAlongAxis1AtNode2 = PointAlgorithms.DotProduct(coordNode2RelativeToCentre, principalAxis1Normalized);
                double coordAlongAxis2AtNode2 = PointAlgorithms.DotProduct(coordNode2RelativeToCentre, principalAxis2Normalized);

                // Calculate linear functions parameters:
                //   ω(s) = ω(0) + s·(ω(end) - ω(0))/L
                //   x₁(s) = x₁(0) + s·(x₁(end) - x₁(0))/L
                //   x₂(s) = x₂(0) + s·(x₂(end) - x₂(0))/L
                //   Φ(s) = Φ(0) + s·(Φ(end) - Φ(0))/L

                // Warping function: ω(s) = a*s + b
                double warpingFunctionAtS0 = warpingOmegaAtNode1;
                // All four quantities vary linearly along s, so the cubic integrand is integrated
                // exactly per edge.
                double warpingFunctionGradient = (warpingOmegaAtNode2 - warpingOmegaAtNode1) / lengthOfSegment;

                // Thickness: Φ(s) = c*s + d
                double thicknessAtS0 = thicknessAtNode1;
                double thicknessGradient = (thicknessAtNode2 - thicknessAtNode1) / lengthOfSegment;

                // Axis 1 coordinate: x₁(s) = e*s + f
                double coordAxis1AtS0 = coordAlongAxis1AtNode1;
                double coordAxis1Gradient = (coordAlongAxis1AtNode2 - coordAlongAxis1AtNode1) / lengthOfSegment;

                // Axis 2 coordinate: x₂(s) = g*s + h
                double coordAxis2AtS0 = coordAlongAxis2AtNode1;
                double coordAxis2Gradient = (coordAlongAxis2AtNode2 - coordAlongAxis2AtNode1) / lengthOfSegment;

                // Calculate ∫(ω·x₁·Φ)ds analytically
                double warpedCoordAxis1 =
                    ContourIntegration.IntegrateProductOfThreeLinearFunctions(
                    warpingFunctionAtS0, warpingFunctionGradient,
                    coordAxis1AtS0, coordAxis1Gradient,
                    thicknessAtS0, thicknessGradient,
                    lengthOfSegment);

                // Calculate ∫(ω·x₂·Φ)ds analytically
                double warpedCoordAxis2 =
                    ContourIntegration.IntegrateProductOfThreeLinearFunctions(
                    warpingFunctionAtS0, warpingFunctionGradient,
                    coordAxis2AtS0, coordAxis2Gradient,
                    thicknessAtS0, thicknessGradient,
                    lengthOfSegment);

                // Accumulate integrals
                integralOmegaAlongAxis1 += warpedCoordAxis1;
                integralOmegaAlongAxis2 += warpedCoordAxis2;
            }

            return true;
        }

        /// <summary>
        /// Computes the integration constant c for the warping function to ensure ∫((ω + c)·Φ ds) = 0.
        /// This constant is added to all warping function values to enforce the zero sector area property.
        /// 
        /// The integration constant is defined as: c = -1/A * Σᵢ ∫(ωᵢ · Φ dl)
        /// where A = total cross-sectional area, ωᵢ = warping function along edge i, Φ = edge thickness.
        /// </summary>
        /// <param name="warpingResults">List of warping function results from computation with c = 0.</param>
        /// <param name="graph">The polygon graph (used for edge lengths and thickness values).</param>
        /// <param name="totalArea">Total cross-sectional area of the structure.</param>
        /// <param name="tolerance">Geometric tolerance for zero-length edge handling.</param>
        /// <returns>The integration constant c = -1/A * Σᵢ ∫(ωᵢ · Φ dl).</returns>
        public static double ComputeIntegrationConstant(
            List<WarpingFunctionResult> warpingResults,
            PolygonGraph graph,
            double totalArea,
            double tolerance = 1e-10)
        {
            if (warpingResults == null)
                throw new ArgumentNullException(nameof(warpingResults));
            if (graph == null)
                throw new ArgumentNullException(nameof(graph));
            // This rejects zero or negative area using the geometric tolerance, which also guards
            // the division below.
            if (totalArea <= tolerance)
                throw new ArgumentException("Total area must be positive.", nameof(totalArea));

            // Compute Σᵢ ∫(ωᵢ · Φ dl)
            double sectorAreaCounterFactor = 0.0;

            foreach (var result in warpingResults)
            {
                if (!graph.Edges.TryGetValue(result.EdgeId, out PolygonEdge edge))
                    continue;

                double lengthOfSegment = edge.GetLength();
                if (lengthOfSegment < tolerance)
                    continue;

                double omega1 = result.Omega1;
                double omega2 = result.Omega2;
                double thicknessAtNode1 = edge.Thickness.ThicknessAtBeg;
                double thicknessAtNode2 = edge.Thickness.ThicknessAtEnd;

                // Linear interpolation parameters along the edge
                double omegaGradient = (omega2 - omega1) / lengthOfSegment;
                double thicknessGradient = (thicknessAtNode2 - thicknessAtNode1) / lengthOfSegment;

                // Exact integration: ∫₀ᴸ (ω(s)·Φ(s)) ds
                sectorAreaCounterFactor += ContourIntegration.IntegrateProductOfTwoLinearFunctions(
                    omega1, omegaGradient,
                    thicknessAtNode1, thicknessGradient,
                    lengthOfSegment);
            }

            // The sign makes ∫(ω + c)Φ ds zero once c has been added.
            return -sectorAreaCounterFactor / totalArea;
        }

        /// <summary>
        /// Applies the integration constant to all warping function results.
        /// Adds the constant to each node's warping value to enforce the zero sector area property.
        /// </summary>
        /// <param name="warpingResults">List of warping function results to be modified (in-place).</param>
        /// <param name="integrationConstant">The constant to be added to all warping function values.</param>
        public static void ApplyIntegrationConstant(
            List<WarpingFunctionResult> warpingResults,
            double integrationConstant)
        {
            if (warpingResults == null)
                throw new ArgumentNullException(nameof(warpingResults));

            // Each result gets the constant separately. A node shared by several edges is shifted
            // once in every result where it appears.
            foreach (var result in warpingResults)
            {
                result.Omega1 += integrationConstant;
                result.Omega2 += integrationConstant;
            }
        }

        /// <summary>
        /// Convenience method: computes warping function and applies integration constant.
        /// Combines ComputeWarpingFunction, ComputeIntegrationConstant, and ApplyIntegrationConstant.
        /// </summary>
        /// <param name="graph">The polygon graph with thickness assigned to edges.</param>
        /// <param name="referencePoint">Output: Reference point selected for DFS.</param>
        /// <param name="integrationConstant">Output: Computed integration constant.</param>
        /// <param name="tolerance">Geometric tolerance for zero-length edges.</param>
        /// <returns>List of WarpingFunctionResult with normalized warping function values.</returns>
        public static List<WarpingFunctionResult> ComputeNormalizedWarpingFunction(
            PolygonGraph graph,
            out Point referencePoint,
            out double integrationConstant,
            double tolerance = 1e-10)
        {
            // Step 1: Compute initial warping function with c = 0
            var results = ComputeWarpingFunction(graph, out referencePoint, tolerance);

            // Step 2: Compute total area
            double totalArea = graph.GetTotalArea();

            // Step 3: Compute integration constant
            integrationConstant = ComputeIntegrationConstant(results, graph, totalArea, tolerance);

            // Step 4: Apply constant to all warping function values
            ApplyIntegrationConstant(results, integrationConstant);

            return results;
        }

        /// <summary>
        /// Computes the shortest orthogonal (perpendicular) distance from a point P to an infinite line defined by points A and B.
        /// This implementation handles 3D coordinates by:
        /// 1. Computing the cross product of vectors AP and AB, which gives |AP × AB| = base × height of parallelogram
        /// 2. Dividing by |AB| to obtain the height (perpendicular distance)
        /// 
        /// The formula is: distance = |AP × AB| / |AB|
        /// </summary>
        /// <param name="P">The point from which to measure the distance.</param>
        /// <param name="A">First point defining the line.</param>
        /// <param name="B">Second point defining the line (distinct from A).</param>
        /// <returns>The shortest orthogonal distance from P to the line AB.</returns>
        /// <exception cref="ArgumentException">Thrown if A and B are the same point.</exception>
        public static double ComputeOrthogonalDistanceToLine(Point P, Point A, Point B)
        {
            // Vector from A to B (defines the line direction and the base of the parallelogram)
            Point AB = new Point(
                B.X - A.X,
                B.Y - A.Y,
                B.Z - A.Z
            );

            double lengthAB = PointAlgorithms.Length(AB);

            // 1e-15 is an absolute threshold, independent of the caller's tolerance.
            if (lengthAB < 1e-15)
            {
                throw new ArgumentException("Points A and B must be distinct to define a line.");
            }

            // Vector from A to P
            Point AP = new Point(
                P.X - A.X,
                P.Y - A.Y,
                P.Z - A.Z
            );

            // Cross product AP × AB gives |AP × AB| = length of base × height
            Point crossProduct = PointAlgorithms.CrossProduct(AP, AB);
            double crossProductMagnitude = PointAlgorithms.Length(crossProduct);

            // Dividing by base length gives the height (perpendicular distance)
            double distance = crossProductMagnitude / lengthAB;

            return distance;
        }

        /// <summary>
        /// Computes the shortest orthogonal distance from a point P to a line segment.
        /// If the perpendicular projection falls outside the segment, returns distance to the nearest endpoint.
        ///
        /// Note: For warping function computation, use ComputeOrthogonalDistanceToLine() instead,
        /// which computes distance to an infinite line. This segment version is for other applications.
        /// </summary>
        /// <param name="P">The point from which to measure the distance.</param>
        /// <param name="A">Start of the line segment.</param>
        /// <param name="B">End of the line segment.</param>
        /// <returns>The shortest orthogonal distance from P to the segment [A, B].</returns>
        public static double ComputeOrthogonalDistanceToSegment(Point P, Point A, Point B)
        {
            // Vector from A to B (defines the line direction)
            Point AB = new Point(
                B.X - A.X,
                B.Y - A.Y,
                B.Z - A.Z
            );

            double lengthAB = PointAlgorithms.Length(AB);

            if (lengthAB < 1e-15)
            {
                return PointAlgorithms.Length(A, P);
            }

            // Vector from A to P
            Point AP = new Point(
                P.X - A.X,
                P.Y - A.Y,
                P.Z - A.Z
            );

            // Parameter t: projection of AP onto AB, normalized to [0, 1]
            double t = PointAlgorithms.DotProduct(AP, AB) / (lengthAB * lengthAB);

            // Handle cases where projection falls outside the segment
            if (t <= 0)
            {
                return PointAlgorithms.Length(A, P);
            }

            if (t >= 1)
            {
                return PointAlgorithms.Length(B, P);
            }

            // For segments where projection is within bounds, use infinite line distance
            Point crossProduct = PointAlgorithms.CrossProduct(AP, AB);
            double crossProductMagnitude = PointAlgorithms.Length(crossProduct);
            return crossProductMagnitude / lengthAB;
        }

        /// <summary>
        /// Extracts ordered node IDs from loop edges by matching them against the ordered loop points.
        /// This method ensures consistency with ordered points from OrderLoopNodes.
        /// </summary>
        private static List<int> GetOrderedNodeIds(
            List<PolygonEdge> loopEdges,
            List<Point> orderedPoints,
            double tolerance)
        {
            var orderedNodeIds = new List<int>();

            // For each ordered point, find the corresponding node ID
            foreach (var orderedPoint in orderedPoints)
            {
                // Find which node in the loop edges matches this point
                foreach (var edge in loopEdges)
                {
                    // Points are matched by coordinates within tolerance. Duplicates are skipped,
                    // so coinciding nodes collapse to the first ID found.
                    if (PointsAreEqual(edge.Node1.Point, orderedPoint, tolerance))
                    {
                        if (!orderedNodeIds.Contains(edge.Node1.NodeId))
                        {
                            orderedNodeIds.Add(edge.Node1.NodeId);
                        }
                        break;
                    }
                    else if (PointsAreEqual(edge.Node2.Point, orderedPoint, tolerance))
                    {
                        if (!orderedNodeIds.Contains(edge.Node2.NodeId))
                        {
                            orderedNodeIds.Add(edge.Node2.NodeId);
                        }
                        break;
                    }
                }
            }

            return orderedNodeIds;
        }

        /// <summary>
        /// Checks if two points are equal within tolerance.
        /// </summary>
        private static bool PointsAreEqual(Point p1, Point p2, double tolerance)
        {
            return Math.Abs(p1.X - p2.X) < tolerance &&
                   Math.Abs(p1.Y - p2.Y) < tolerance &&
                   Math.Abs(p1.Z - p2.Z) < tolerance;
        }

        /// <summary>
        /// Computes the enclosed area of a closed loop using the cross-product method.
        /// The cross products are projected onto the loop normal before summing.
        /// </summary>
        /// <param name="orderedNodes">Nodes in order around the loop.</param>
        /// <param name="tolerance">Geometric tolerance.</param>
        /// <returns>The enclosed area Ω in square units (non-negative).</returns>
        private static double ComputeLoopEnclosedAreaFromNodes(List<Point> orderedNodes, double tolerance)
        {
            if (orderedNodes.Count < 3)
                return 0.0;

            var loopNormal = ComputeLoopNormal(orderedNodes, tolerance);

            double totalCross = 0.0;
            int n = orderedNodes.Count;

            // Apply shoelace formula using the loop normal
            for (int i = 0; i < n; i++)
            {
                Point p1 = orderedNodes[i];
                // Index wrap closes the polygon. The sum of p_i × p_{i+1} projected on the normal
                // is twice the signed area.
                Point p2 = orderedNodes[(i + 1) % n];

                var cross = PointAlgorithms.CrossProduct(
                    new Point(p1.X, p1.Y, p1.Z),
                    new Point(p2.X, p2.Y, p2.Z)
                );

                totalCross += PointAlgorithms.DotProduct(cross, loopNormal);
            }

            // The absolute value makes the area independent of the walk direction. Orientation is
            // carried separately by the factor from ComputeLoopOrientationFactor.
            return Math.Abs(totalCross) / 2.0;
        }

        /// <summary>
        /// Computes the r̄ values for all loops, as used in equations (3.30)-(3.31).
        /// For several loops the coupled linear system is solved; if that fails the loops are treated independently.
        /// </summary>
        /// <param name="loops">The edges forming each closed loop.</param>
        /// <param name="loopInfos">Loop information; RBar is set for each loop.</param>
        /// <param name="tolerance">Geometric tolerance.</param>
        /// <param name="useSVD">The linear solver to use.</param>
        private static void ComputeWarpingRBarMultiCell(
            List<List<PolygonEdge>> loops,
            List<LoopInfo> loopInfos,
            double tolerance,
            LinearSolverOption useSVD)
        {
            int numLoops = loops.Count;
            if (numLoops == 0) return;

            // Handle single loop case
            if (numLoops == 1)
            {
                double totalPathLength = loops[0].Sum(e => e.GetLength());
                if (totalPathLength > tolerance)
                {
                    // For one cell, r̄ = 2Ω/∮ds. Worked numbers: a 2×1 rectangle has Ω = 2 and
                    // perimeter 6, so r̄ = 4/6 ≈ 0.667.
                    loopInfos[0].RBar = 2.0 * loopInfos[0].EnclosedArea / totalPathLength;
                }
                else
                {
                    loopInfos[0].RBar = 0.0;
                }
                return;
            }

            // Build coefficient matrix A and RHS vector b for the linear system A * r = b
            // Each equation: (∑|eₖ|) * rᵢ - (∑ shared edge lengths with j) * rⱼ = 2‧Ωᵢ
            double[,] aMatrix = new double[numLoops, numLoops];
            double[] bVector = new double[numLoops];

            for (int i = 0; i < numLoops; i++)
            {
                double totalPathLength = loops[i].Sum(e => e.GetLength());

                // Equation 3.30 or 3.31
                aMatrix[i, i] = totalPathLength;
                bVector[i] = 2.0 * loopInfos[i].EnclosedArea;
            }

            for (int i = 0; i < numLoops; i++)
            {
                for (int j = i + 1; j < numLoops; j++)
                {
                    double sharedEdgePathLength = ComputeSharedEdgeLength(loops[i], loops[j]);
                    // The matrix is symmetric by construction, with an off-diagonal term only
                    // where two cells share an edge ID.
                    aMatrix[i, j] = -sharedEdgePathLength;
                    aMatrix[j, i] = -sharedEdgePathLength;
                }
            }

            // Solve the linear system using Math.NET LU decomposition or SVD
            var matrixA = Matrix<double>.Build.DenseOfArray(aMatrix);
            var vectorBRHS = Vector<double>.Build.DenseOfArray(bVector);

            var rBarVector = TrySolveRBarSystem(matrixA, vectorBRHS, useSVD);
            // With ForceSVD a failed solve is an error. With the other options the code falls back
            // to treating each cell on its own.
            if(useSVD == LinearSolverOption.ForceSVD && rBarVector == null)
                throw new ApplicationException("ShearCentreComputer.ComputeWarpingRBarMultiCell - Also SVD failed when testing ill-conditioned systems.");

            if (rBarVector != null)
            {
                // Successfully solved the coupled system
                for (int i = 0; i < numLoops; i++)
                {
                    loopInfos[i].RBar = rBarVector[i];
                }
            }
            else
            {
                // Fallback to independent loops if the system could not be solved and SVD was not forced
                ComputeWarpingRBarIndependent(loops, loopInfos, tolerance);
            }
        }

        private static Vector<double>? TrySolveRBarSystem(Matrix<double> A, Vector<double> b, LinearSolverOption useSVD)
        {
            // LU is the default option, good for performance - but will not handle ill-conditioned matrix
            if (useSVD == LinearSolverOption.LU)
            {
                try
                {
                    return A.Solve(b);
                }
                catch (Exception)
                {
                    // continue to SVD attempt, on failing for ill-conditioned matrix
                } 
            }

            try
            {
                // 1e-12 is passed to SVDPilot.Solve and is fixed here, not taken from the caller's
                // tolerance.
                return SVDPilot.Solve(A, b, 1e-12);
            }
            catch (Exception)
            {
                // continue to classical loops reduction, only edge sharing
                return null;
            }
        }

        /// <summary>
        /// Computes the total length of edges shared between two loops.
        /// </summary>
        /// <param name="loop1">First loop.</param>
        /// <param name="loop2">Second loop.</param>
        /// <returns>Sum of path lengths of edges common to both loops.</returns>
        private static double ComputeSharedEdgeLength(List<PolygonEdge> loop1, List<PolygonEdge> loop2)
        {
            double totalShared = 0.0;

            // Create a set of edge IDs in loop2 for fast lookup
            var loop2EdgeIds = new HashSet<int>(loop2.Select(e => e.EdgeId));

            // For each edge in loop1, check if it's also in loop2
            foreach (var edge in loop1)
            {
                if (loop2EdgeIds.Contains(edge.EdgeId))
                {
                    // edge.GetLength() returns the path length, using consistent sign (not the 2D projected length, which has possible negative sign)
                    totalShared += edge.GetLength();
                }
            }

            return totalShared;
        }

        /// <summary>
        /// Applies the independent loop r̄ calculation: r̄ = 2‧Ω/∮|ds|
        /// Used as fallback when the coupled loop system could not be solved.
        /// </summary>
        private static void ComputeWarpingRBarIndependent(
            List<List<PolygonEdge>> loops,
            List<LoopInfo> loopInfos,
            double tolerance)
        {
            for (int i = 0; i < loops.Count; i++)
            {
                // Path length ∮|ds| is the sum of the absolute (Euclidean) lengths of the edges in the loop
                double pathLength = loops[i].Sum(e => e.GetLength());

                if (pathLength > tolerance)
                {
                    loopInfos[i].RBar = 2.0 * loopInfos[i].EnclosedArea / pathLength;
                }
                else
                {
                    loopInfos[i].RBar = 0.0;
                }
            }
        }
        /// <summary>
        /// Computes the modified Vlasov warping function using corrected formula.
        /// This version uses per-loop r̄ values with edge ownership tracking.
        /// </summary>
        private static List<WarpingFunctionResult> ComputeCorrectedWarpingFunction(
            PolygonGraph graph,
            Point referencePoint,
            Point planeNormal,
            Dictionary<int, List<(int loopIndex, double signAndFactor)>> edgeLoopMap,
            List<LoopInfo> loopInfos,
            double tolerance)
        {
            var results = new List<WarpingFunctionResult>();
            var visitedEdges = new HashSet<int>();
            var nodeOmegaValues = new Dictionary<int, double>();

            // Process each connected component
            var connectedComponents = graph.GetConnectedComponents();

            foreach (var component in connectedComponents)
            {
                // Find a leaf node (degree 1) as starting point, or a junction node (degree > 2), or the first node
                var startNode = component.FirstOrDefault(n => n.Edges.Count == 1) ??
                               component.FirstOrDefault(n => n.Edges.Count > 2) ??
                               component[0];

                // Every component starts from zero on its own. The single integration constant
                // later shifts all components by the same amount.
                nodeOmegaValues[startNode.NodeId] = 0.0;

                // DFS traversal with corrected warping updates
                TraverseWithCorrectionsNonRecursive(
                    startNode,
                    referencePoint,
                    planeNormal,
                    visitedEdges,
                    nodeOmegaValues,
                    edgeLoopMap,
                    loopInfos,
                    results,
                    tolerance);
            }

            return results;
        }

        /// <summary>
        /// DFS traversal that applies per-loop r̄ corrections as described in Vlasov formulas.
        /// </summary>
        private static void TraverseWithCorrectionsNonRecursive(
            PolygonNode startNode,
            Point referencePoint,
            Point planeNormal,
            HashSet<int> visitedEdges,
            Dictionary<int, double> nodeOmegaValues,
            Dictionary<int, List<(int loopIndex, double signAndFactor)>> edgeLoopMap,
            List<LoopInfo> loopInfos,
            List<WarpingFunctionResult> results,
            double tolerance)
        {
            // Use an explicit stack to track work items
            // Each stack item contains the node and an enumerator over its edges
            var stack = new Stack<(PolygonNode node, IEnumerator<PolygonEdge> edgeEnumerator)>();
            stack.Push((startNode, startNode.Edges.GetEnumerator()));

            while (stack.Count > 0)
            {
                // Peek at the top work item WITHOUT popping it
                // The enumerator maintains its own position state between iterations
                var (currentNode, edgeEnumerator) = stack.Peek();

                // Get the warping function value at current node
                double omegaAtCurrent = nodeOmegaValues[currentNode.NodeId];

                // Advance to the next edge in the enumerator
                if (edgeEnumerator.MoveNext())
                {
                    // There is another edge to process
                    var edge = edgeEnumerator.Current;

                    if (visitedEdges.Contains(edge.EdgeId))
                        continue;

                    visitedEdges.Add(edge.EdgeId);

                    PolygonNode otherNode = edge.GetOtherNode(currentNode);
                    if (otherNode == null)
                        continue;

                    double edgeLength = edge.GetLength();
                    if (edgeLength < tolerance)
                        continue;

                    // Compute the orthogonal distance from references point (typically a node, rarely any other point) to this edge
                    double perpendicularDistance = ComputeSignedPerpendicularDistance(
                        referencePoint,
                        currentNode.Point,
                        otherNode.Point,
                        planeNormal,
                        tolerance);

                    // Compute the combined r̄ correction for all loops this edge belongs to
                    double rBarCorrection = ComputeSignedRBarCorrection(
                        edge,
                        currentNode,
                        edgeLoopMap,
                        loopInfos);

                    // Apply corrected Vlasov formula: Δω = (h - r̄) * ℓ
                    double omegaUpdate = (perpendicularDistance - rBarCorrection) * edgeLength;
                    double omegaAtOther = omegaAtCurrent + omegaUpdate;

                    // The first value reached at a node is kept. When a loop closes back onto a
                    // visited node, omegaAtOther is stored only in this edge's result, so Omega1
                    // and Omega2 carry the value reached along this edge rather than the stored
                    // node value.
                    if (!nodeOmegaValues.ContainsKey(otherNode.NodeId))
                    {
                        nodeOmegaValues[otherNode.NodeId] = omegaAtOther;
                    }

                    // Determine warping direction
                    double omegaAtFirstNode, omegaAtSecondNode;
                    // Omega1 and Omega2 are mapped onto the edge's own Node1 and Node2 whichever
                    // way the edge was traversed, so later integration along Node1 to Node2 uses
                    // the correct end values.
                    if (currentNode.NodeId == edge.Node1.NodeId)
                    {
                        omegaAtFirstNode = omegaAtCurrent;
                        omegaAtSecondNode = omegaAtOther;
                    }
                    else
                    {
                        omegaAtFirstNode = omegaAtOther;
                        omegaAtSecondNode = omegaAtCurrent;
                    }

                    // Create result for this edge
                    var result = new WarpingFunctionResult
                    {
                        EdgeId = edge.EdgeId,
                        NodeId1 = edge.Node1.NodeId,
                        NodeId2 = edge.Node2.NodeId,
                        Omega1 = omegaAtFirstNode,
                        Omega2 = omegaAtSecondNode,
                        Node1Point = edge.Node1.Point,
                        Node2Point = edge.Node2.Point
                    };

                    results.Add(result);

                    // Push the next node to the stack
                    // This will process it with its own edge enumerator
                    stack.Push((otherNode, otherNode.Edges.GetEnumerator()));
                }
                else
                {
                    // No more edges to process for current node - this enumerator is complete
                    edgeEnumerator.Dispose();
                    stack.Pop();
                    // Continue to process other items in the stack
                }
            }
        }

        /// <summary>
        /// Computes the signed perpendicular distance from a point to a line segment.
        /// The sign indicates which side of the line the point is on relative to plane normal.
        /// </summary>
        private static double ComputeSignedPerpendicularDistance(
            Point referencePoint,
            Point fromNode,
            Point toNode,
            Point planeNormal,
            double tolerance)
        {
            double distance = ComputeOrthogonalDistanceToLine(referencePoint, fromNode, toNode);

            // Determine sign based on cross product with plane normal
            Point edgeVector = new Point(
                toNode.X - fromNode.X,
                toNode.Y - fromNode.Y,
                toNode.Z - fromNode.Z
            );

            Point edgeMidpoint = new Point(
                (fromNode.X + toNode.X) / 2,
                (fromNode.Y + toNode.Y) / 2,
                (fromNode.Z + toNode.Z) / 2
            );

            Point fromReferenceToMidpoint = new Point(
                edgeMidpoint.X - referencePoint.X,
                edgeMidpoint.Y - referencePoint.Y,
                edgeMidpoint.Z - referencePoint.Z
            );

            Point crossProduct = PointAlgorithms.CrossProduct(fromReferenceToMidpoint, edgeVector);
            double sign = DetermineOrientationSign(crossProduct, planeNormal, tolerance);

            // The sign uses the midpoint-to-reference vector in the fromNode→toNode direction, so
            // swapping the two nodes flips the result.
            return distance * sign;
        }

        /// <summary>
        /// Orders nodes of a loop in counterclockwise or clockwise sequence (doesn't matter which, just need consistency).
        /// </summary>
        private static List<Point> OrderLoopNodes(List<PolygonEdge> loopEdges)
        {
            var orderedNodes = new List<Point>();

            if (loopEdges.Count == 0)
                return orderedNodes;

            var visitedEdges = new HashSet<int>();

            // Start from first edge
            var currentEdge = loopEdges[0];
            visitedEdges.Add(currentEdge.EdgeId);
            orderedNodes.Add(currentEdge.Node1.Point);

            Point lastPoint = currentEdge.Node2.Point;
            int lastNodeId = currentEdge.Node2.NodeId;

            // The walk stops when every edge is used, or earlier if no unvisited edge touches the
            // last node. The start node is not repeated at the end.
            while (visitedEdges.Count < loopEdges.Count)
            {
                // Each node is appended before the search for the next edge, so an n-edge cycle
                // yields n points.
                orderedNodes.Add(lastPoint);

                // Find next edge incident at lastNodeId
                PolygonEdge nextEdge = null;
                PolygonNode nextNode = null;

                foreach (var edge in loopEdges)
                {
                    if (!visitedEdges.Contains(edge.EdgeId))
                    {
                        if (edge.Node1.NodeId == lastNodeId)
                        {
                            nextEdge = edge;
                            nextNode = edge.Node2;
                            break;
                        }
                        else if (edge.Node2.NodeId == lastNodeId)
                        {
                            nextEdge = edge;
                            nextNode = edge.Node1;
                            break;
                        }
                    }
                }

                if (nextEdge == null || nextNode == null)
                    break;

                visitedEdges.Add(nextEdge.EdgeId);
                lastPoint = nextNode.Point;
                lastNodeId = nextNode.NodeId;
            }

            return orderedNodes;
        }

        /// <summary>
        /// Computes the normal direction of a loop using the cross-product method.
        /// Handles cases where loop is perpendicular to XY plane or has Z-coordinates.
        /// </summary>
        /// <param name="nodes">Ordered nodes of the loop.</param>
        /// <param name="tolerance">Geometric tolerance.</param>
        /// <returns>Unit normal vector of the loop plane.</returns>
        private static Point ComputeLoopNormal(List<Point> nodes, double tolerance)
        {
            if (nodes.Count < 3)
                return new Point(0, 0, 1);  // Default to Z-axis

            // Use Newell algorithm for normal

            double nx = 0, ny = 0, nz = 0;

            int n = nodes.Count;
            for (int i = 0; i < n; i++)
            {
                Point p1 = nodes[i];
                Point p2 = nodes[(i + 1) % n];

                // Newell's sums stay robust for slightly non-planar or nearly collinear points.
                // The resulting normal's sign follows the order of the nodes.
                nx += (p1.Y - p2.Y) * (p1.Z + p2.Z);
                ny += (p1.Z - p2.Z) * (p1.X + p2.X);
                nz += (p1.X - p2.X) * (p1.Y + p2.Y);
            }

            double length = Math.Sqrt(nx * nx + ny * ny + nz * nz);

            // A degenerate loop falls back to +Z, the same default used for fewer than 3 nodes.
            if (length < tolerance)
                return new Point(0, 0, 1);  // Degenerate case

            return new Point(nx / length, ny / length, nz / length);
        }

        /// <summary>
        /// Computes the warping function for multi-cell geometries, using loop information and r̄ values.
        /// Falls back to the standard warping function when no loops are detected.
        /// </summary>
        /// <param name="graph">The polygon graph.</param>
        /// <param name="referencePoint">Output: the reference point selected for computation.</param>
        /// <param name="loopInfos">Output: LoopInfo with r̄ values for each detected loop.</param>
        /// <param name="forceSVD">If true, always use SVD for the coupled r̄ system.</param>
        /// <param name="tolerance">Geometric tolerance.</param>
        /// <returns>List of WarpingFunctionResult for all edges.</returns>
        public static List<ShearCentreComputer.WarpingFunctionResult> ComputeWarpingFunctionWithLoops(
            PolygonGraph graph,
            out Point referencePoint,
            out List<LoopInfo> loopInfos,
            bool forceSVD,
            double tolerance = 1e-10)
        {
            if (graph == null)
                throw new ArgumentNullException(nameof(graph));

            if (graph.Nodes.Count == 0 || graph.Edges.Count == 0)
                throw new ArgumentException("Graph must contain at least one node and one edge.", nameof(graph));

            referencePoint = SelectReferencePoint(graph);

            // Compute normal of the graph plane
            var planeNormal = graph.GetPlaneNormalOrDefault(tolerance);

            // Detect loops (cells)
            var loops = DetectMinimalCells(graph, tolerance);
            loopInfos = new List<LoopInfo>();

            // Handle tree-like structures (no loops detected) - return standard warping function
            if (loops.Count == 0)
            {
                // No multi-cell geometry - use standard warping function
                return ComputeWarpingFunction(graph, out referencePoint, tolerance);
            }

            // Build LoopInfo for each detected loop
            for (int i = 0; i < loops.Count; i++)
            {
                // OrderLoopNodes supplies both the points for the area and the node order, so
                // orientation and area use the same walk around the cell.
                var orderedNodes = OrderLoopNodes(loops[i]);
                var loopInfo = new LoopInfo
                {
                    LoopIndex = i,
                    Edges = loops[i],
                    EnclosedArea = ComputeLoopEnclosedAreaFromNodes(orderedNodes, tolerance),
                    OrderedNodeIds = GetOrderedNodeIds(loops[i], orderedNodes, tolerance)
                };
                loopInfos.Add(loopInfo);
            }
 
            // Use SVD for multi-cell or ill-conditioned geometries, LU for well conditioned key-hole cross sections
            LinearSolverOption solverChoice = LinearSolverOption.LU;

            // HasSurroundedCells switches the solver to SVD. Otherwise LU is tried first, with SVD
            // still used if LU throws.
            if (graph.HasSurroundedCells())
                solverChoice = LinearSolverOption.SVD;

            // forceSVD overrides the previous choice and also turns a failed solve into an
            // exception.
            if(forceSVD)
                solverChoice = LinearSolverOption.ForceSVD;

            // Compute r̄ values for all loops
            ComputeWarpingRBarMultiCell(loops, loopInfos, tolerance, solverChoice);

            // Build edge-to-loop mapping with orientation factors
            var edgeLoopMap = BuildEdgeLoopMapWithGeometry(graph, loopInfos, referencePoint, planeNormal, tolerance);

            // Compute warping function with corrected update formula
            return ComputeCorrectedWarpingFunction(
                graph,
                referencePoint,
                planeNormal,
                edgeLoopMap,
                loopInfos,
                tolerance);
        }

        /// <summary>
        /// Computes the orientation significance (-1 or +1) of a loop using geometric signed areas.
        /// This uses a geometric approach where loop orientation is determined by computing
        /// the signed area component for each edge relative to the reference point.
        /// </summary>
        /// <param name="loopInfo">The loop information including ordered node IDs.</param>
        /// <param name="referencePoint">The reference point where distances are measured.</param>
        /// <param name="planeNormal">Normal vector of the plane for 3D consistency.</param>
        /// <param name="tolerance">Numerical tolerance.</param>
        /// <returns>The sign of the total signed area; +1.0 in the degenerate case.</returns>
        private static double ComputeLoopOrientationFactor(
            LoopInfo loopInfo,
            Point referencePoint,
            Point planeNormal,
            double tolerance)
        {
            double signedArea = 0.0;

            // For each edge in the loop, compute its contribution to the total signed area
            foreach (var edge in loopInfo.Edges)
            {
                // Get node indices for building cross products
                int idx1 = loopInfo.OrderedNodeIds.IndexOf(edge.Node1.NodeId);
                int idx2 = loopInfo.OrderedNodeIds.IndexOf(edge.Node2.NodeId);

                if (idx1 < 0 || idx2 < 0)
                    continue;

                // Determine traversal direction
                int n = loopInfo.OrderedNodeIds.Count;
                double direction;

                // An edge counts as forward when its Node2 directly follows its Node1 in the
                // ordered loop, wrapping from the last index back to 0.
                if ((idx1 + 1) % n == idx2)
                {
                    direction = 1.0;  // Forward
                }
                else if ((idx2 + 1) % n == idx1)
                {
                    direction = -1.0;  // Backward
                }
                else
                {
                    direction = 1.0;  // Default
                }

                // Compute signed distance and multiply by edge length
                double signedDistance = ComputeSignedPerpendicularDistance(
                    referencePoint,
                    edge.Node1.Point,
                    edge.Node2.Point,
                    planeNormal,
                    tolerance);

                double edgeLength = edge.GetLength();
                // Each edge adds direction·signed distance·length, which is twice the signed area
                // swept about the reference point. Only the sign of the total is used.
                double edgeContribution = direction * signedDistance * edgeLength;

                signedArea += edgeContribution;
            }

            // The sign of the total signed area determines the orientation
            if (Math.Abs(signedArea) < tolerance)
            {
                return 1.0;  // Degenerate case
            }

            // Math.Sign returns an int, which is widened to ±1.0 here. The zero case is already
            // handled above.
            return Math.Sign(signedArea);
        }

        /// <summary>
        /// Constructs the edge-to-loop mapping with edge orientation factors.
        /// This captures:
        /// 1. Which edges belong to which loops (sharing)
        /// 2. How edges are oriented within each loop (+1 or -1)
        /// 3. Loop orientation significance determined geometrically
        /// </summary>
        private static Dictionary<int, List<(int loopIndex, double signAndFactor)>> BuildEdgeLoopMapWithGeometry(
            PolygonGraph graph,
            List<LoopInfo> loopInfos,
            Point referencePoint,
            Point planeNormal,
            double tolerance)
        {
            // First, precompute orientation factors for each loop
            var loopOrientationFactors = new double[loopInfos.Count];
            for (int i = 0; i < loopInfos.Count; i++)
            {
                loopOrientationFactors[i] = ComputeLoopOrientationFactor(
                    loopInfos[i],
                    referencePoint,
                    planeNormal,
                    tolerance);
            }

            // Now build the edge-to-loop mapping with orientation factors
            var result = new Dictionary<int, List<(int loopIndex, double signAndFactor)>>();

            foreach (var edge in graph.Edges.Values)
            {
                var loopOrientations = new List<(int, double)>();

                for (int loopIdx = 0; loopIdx < loopInfos.Count; loopIdx++)
                {
                    var loop = loopInfos[loopIdx];

                    // Check if this edge belongs to this loop
                    if (loop.Edges.Any(e => e.EdgeId == edge.EdgeId))
                    {
                        int idx1 = loop.OrderedNodeIds.IndexOf(edge.Node1.NodeId);
                        int idx2 = loop.OrderedNodeIds.IndexOf(edge.Node2.NodeId);

                        // Determine edge direction within the loop
                        double edgeDirection;
                        if (idx1 < 0 || idx2 < 0)
                        {
                            edgeDirection = 1.0;  // Default
                        }
                        else
                        {
                            int n = loop.OrderedNodeIds.Count;

                            // Forward: edge.Node1 -> edge.Node2 in loop order
                            if ((idx1 + 1) % n == idx2)
                            {
                                edgeDirection = 1.0;
                            }
                            // Backward: edge.Node2 -> edge.Node1 in loop order  
                            else if ((idx2 + 1) % n == idx1)
                            {
                                edgeDirection = -1.0;
                            }
                            // Non-consecutive: treat as forward
                            else
                            {
                                edgeDirection = 1.0;
                            }
                        }

                        // Combined factor: edgeDirection * loopOrientationFactor
                        double combinedFactor = edgeDirection * loopOrientationFactors[loopIdx];
                        loopOrientations.Add((loopIdx, combinedFactor));
                    }
                }

                if (loopOrientations.Count > 0)
                {
                    result[edge.EdgeId] = loopOrientations;
                }
            }

            return result;
        }

        /// <summary>
        /// Computes the signed r̄ correction for a specific edge based on its loop memberships with proper orientation.
        /// Accounts for loop orientation significance using geometric signed areas.
        /// </summary>
        private static double ComputeSignedRBarCorrection(
            PolygonEdge edge,
            PolygonNode currentNode,
            Dictionary<int, List<(int loopIndex, double signAndFactor)>> edgeLoopMap,
            List<LoopInfo> loopInfos)
        {
            // Edges on open branches hanging off a cell are not in the map, so they use the plain
            // distance term with no correction.
            if (!edgeLoopMap.TryGetValue(edge.EdgeId, out var loopInfo))
            {
                return 0.0;  // Edge not in any loop, no correction needed
            }

            // Determine if we're traversing from node1->node2 or node2->node1
            double traversalSign = (currentNode.NodeId == edge.Node1.NodeId) ? 1.0 : -1.0;

            double totalCorrection = 0.0;

            // Sum corrections from all loops that contain this edge
            foreach (var (loopIndex, loopOrientation) in loopInfo)
            {
                // Combined sign: traversal direction * loop orientation
                double correctionSign = traversalSign * loopOrientation;
                // Worked numbers: traversing from Node2 (sign -1) through a loop with factor +1
                // and r̄ = 0.5 adds -0.5 to the total correction.
                double correctionValue = correctionSign * loopInfos[loopIndex].RBar;
                totalCorrection += correctionValue;
            }

            return totalCorrection;
        }

        /// <summary>
        /// Detects minimal independent cycles (cells in multi-cell cross-sections).
        /// </summary>
        private static List<List<PolygonEdge>> DetectMinimalCells(
            PolygonGraph graph,
            double tolerance)
        {
            return graph.DetectMinimalCells(tolerance);
        }
    }
}
