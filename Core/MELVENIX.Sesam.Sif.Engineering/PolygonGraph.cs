using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Engineering
{
    /// <summary>
    /// Node and edge ids come from per-instance counters starting at 0 and are never reused. The
    /// dictionaries are keyed by these ids, which the traversal and cell-detection code rely on.
    /// </summary>
    public class PolygonGraph
    {
        private int _nextNodeId;
        private int _nextEdgeId;

        public Dictionary<int, PolygonNode> Nodes { get; private set; }
        public Dictionary<int, PolygonEdge> Edges { get; private set; }

        public PolygonGraph()
        {
            Nodes = new Dictionary<int, PolygonNode>();
            Edges = new Dictionary<int, PolygonEdge>();
        }

        public PolygonNode AddNode(Point point)
        {
            PolygonNode node = new PolygonNode(_nextNodeId++, point);
            Nodes[node.NodeId] = node;
            return node;
        }

        public PolygonEdge AddEdge(PolygonNode node1, PolygonNode node2, ContourThickness thickness)
        {
            // The edge is stored without any check for an existing edge between the same nodes, or
            // for node1 equal to node2. Cell detection keys half-edges by node pair, so duplicates
            // collapse there.
            PolygonEdge edge = new PolygonEdge(_nextEdgeId++, node1, node2, thickness);
            Edges[edge.EdgeId] = edge;
            return edge;
        }

        public PolygonEdge AddEdge(int nodeId1, int nodeId2, ContourThickness thickness)
        {
            if (!Nodes.TryGetValue(nodeId1, out PolygonNode? node1))
                throw new ArgumentException($"Node with ID {nodeId1} not found.");
            if (!Nodes.TryGetValue(nodeId2, out PolygonNode? node2))
                throw new ArgumentException($"Node with ID {nodeId2} not found.");

            return AddEdge(node1, node2, thickness);
        }

        // ============================================================
        // Depth-First Search (Non-Recursive)
        // ============================================================

        public List<PolygonNode> DepthFirstSearch(PolygonNode startNode)
        {
            HashSet<int> visited = new HashSet<int>();
            List<PolygonNode> result = new List<PolygonNode>();
            DfsNonRecursive(startNode, visited, result);
            return result;
        }

        private void DfsNonRecursive(PolygonNode startNode, HashSet<int> visited, List<PolygonNode> result)
        {
            // A start node that is already visited adds nothing. GetConnectedComponents relies on
            // this by calling the method once per unvisited node only.
            if (visited.Contains(startNode.NodeId))
                return;

            // Stack stores (Node, Enumerator of its neighbors)
            Stack<(PolygonNode, IEnumerator<PolygonNode>)> stack = new Stack<(PolygonNode, IEnumerator<PolygonNode>)>();

            visited.Add(startNode.NodeId);
            result.Add(startNode);
            stack.Push((startNode, startNode.GetNeighbors().GetEnumerator()));

            while (stack.Count > 0)
            {
                var (currentNode, enumerator) = stack.Peek();

                if (enumerator.MoveNext())
                {
                    var neighbor = enumerator.Current;
                    if (!visited.Contains(neighbor.NodeId))
                    {
                        visited.Add(neighbor.NodeId);
                        result.Add(neighbor);
                        stack.Push((neighbor, neighbor.GetNeighbors().GetEnumerator()));
                    }
                }
                else
                {
                    enumerator.Dispose();
                    stack.Pop();
                }
            }
        }

        // ============================================================
        // DFS that returns both nodes and edges
        // ============================================================

        public (List<PolygonNode> visitedNodes, List<PolygonEdge> visitedEdges) DepthFirstSearchWithEdges(PolygonNode startNode)
        {
            HashSet<int> visitedNodes = new HashSet<int>();
            HashSet<int> visitedEdges = new HashSet<int>();
            List<PolygonNode> resultNodes = new List<PolygonNode>();
            List<PolygonEdge> resultEdges = new List<PolygonEdge>();
            DfsWithEdgesNonRecursive(startNode, visitedNodes, visitedEdges, resultNodes, resultEdges);
            return (resultNodes, resultEdges);
        }

        private void DfsWithEdgesNonRecursive(
            PolygonNode startNode,
            HashSet<int> visitedNodes,
            HashSet<int> visitedEdges,
            List<PolygonNode> resultNodes,
            List<PolygonEdge> resultEdges)
        {
            if (visitedNodes.Contains(startNode.NodeId))
                return;

            // Stack stores (Node, Enumerator of its edges)
            Stack<(PolygonNode, IEnumerator<PolygonEdge>)> stack = new Stack<(PolygonNode, IEnumerator<PolygonEdge>)>();

            visitedNodes.Add(startNode.NodeId);
            resultNodes.Add(startNode);
            stack.Push((startNode, startNode.Edges.GetEnumerator()));

            while (stack.Count > 0)
            {
                var (currentNode, enumerator) = stack.Peek();

                if (enumerator.MoveNext())
                {
                    PolygonEdge edge = enumerator.Current;

                    // Don't traverse the same edge twice
                    if (!visitedEdges.Contains(edge.EdgeId))
                    {
                        visitedEdges.Add(edge.EdgeId);
                        resultEdges.Add(edge);

                        PolygonNode? otherNode = edge.GetOtherNode(currentNode);
                        // A null other node, meaning the current node is not an endpoint of the
                        // edge, still records the edge but does not expand the traversal.
                        if (otherNode != null && !visitedNodes.Contains(otherNode.NodeId))
                        {
                            visitedNodes.Add(otherNode.NodeId);
                            resultNodes.Add(otherNode);
                            stack.Push((otherNode, otherNode.Edges.GetEnumerator()));
                        }
                    }
                }
                else
                {
                    enumerator.Dispose();
                    stack.Pop();
                }
            }
        }

        // ============================================================
        // Connected Components (non-recursive)
        // ============================================================

        public List<List<PolygonNode>> GetConnectedComponents()
        {
            HashSet<int> visited = new HashSet<int>();
            List<List<PolygonNode>> components = new List<List<PolygonNode>>();

            foreach (var node in Nodes.Values)
            {
                if (!visited.Contains(node.NodeId))
                {
                    List<PolygonNode> component = new List<PolygonNode>();
                    // The visited set is shared across calls, so each node lands in exactly one
                    // component. Components are ordered by the first node of each in the Nodes
                    // dictionary's enumeration order.
                    DfsNonRecursive(node, visited, component);
                    components.Add(component);
                }
            }

            return components;
        }

        // ============================================================
        // Cycle detection (iterative)
        // ============================================================

        public bool HasCycles()
        {
            HashSet<int> visited = new HashSet<int>();
            HashSet<int> recursionStack = new HashSet<int>();

            foreach (var node in Nodes.Values)
            {
                if (!visited.Contains(node.NodeId))
                {
                    if (HasCyclesNonRecursive(node, visited, recursionStack))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Iterative cycle detection for an undirected graph.
        /// The immediate predecessor node is skipped, since it is reached again through
        /// the bidirectional traversal. A neighbor that is already visited and still on
        /// the recursion stack indicates a cycle.
        /// </summary>
        private bool HasCyclesNonRecursive(PolygonNode startNode, HashSet<int> visited, HashSet<int> recursionStack)
        {
            // Stack stores (currentNode, predecessorNode, enumerator of neighbors)
            Stack<(PolygonNode node, PolygonNode? predecessorNode, IEnumerator<PolygonNode> neighborEnumerator)> stack
                = new Stack<(PolygonNode, PolygonNode?, IEnumerator<PolygonNode>)>();

            visited.Add(startNode.NodeId);
            recursionStack.Add(startNode.NodeId);
            stack.Push((startNode, null, startNode.GetNeighbors().GetEnumerator()));

            while (stack.Count > 0)
            {
                var (currentNode, pred, enumerator) = stack.Peek();

                if (enumerator.MoveNext())
                {
                    PolygonNode neighbor = enumerator.Current;

                    // Skip the immediate predecessor node (bidirectional traversal artifact)
                    if (pred != null && neighbor.NodeId == pred.NodeId)
                        continue;

                    if (!visited.Contains(neighbor.NodeId))
                    {
                        visited.Add(neighbor.NodeId);
                        recursionStack.Add(neighbor.NodeId);
                        stack.Push((neighbor, currentNode, neighbor.GetNeighbors().GetEnumerator()));
                    }
                    else if (recursionStack.Contains(neighbor.NodeId))
                    {
                        // Visited AND on recursion stack and not the immediate predecessor → back edge → cycle
                        enumerator.Dispose();
                        stack.Pop();
                        // Clean up remaining enumerators
                        while (stack.Count > 0)
                            stack.Pop().neighborEnumerator.Dispose();
                        return true;
                    }
                }
                else
                {
                    enumerator.Dispose();
                    // Leaving the path when the node's neighbours are exhausted is what allows a
                    // later revisit of this node to count as a cross edge and not a cycle.
                    recursionStack.Remove(currentNode.NodeId);
                    stack.Pop();
                }
            }

            return false;
        }

        // ============================================================
        // Utility methods
        // ============================================================

        public List<PolygonNode> FindBranchPoints()
        {
            return Nodes.Values.Where(n => n.Edges.Count > 2).ToList();
        }

        public List<PolygonNode> FindLeafNodes()
        {
            return Nodes.Values.Where(n => n.Edges.Count == 1).ToList();
        }

        public bool IsTree()
        {
            if (Nodes.Count == 0)
                return true;

            // A tree must be connected and have no cycles
            var components = GetConnectedComponents();
            // An empty graph was already treated as a tree above. More than one component rules
            // out a tree before the cycle check runs.
            if (components.Count > 1)
                return false;

            return !HasCycles();
        }

        public double GetTotalArea()
        {
            return Edges.Values.Sum(e => e.GetArea());
        }

        /// <summary>
        /// Creates a polygon graph from a simple polygon defined by an ordered list of
        /// corner points and a list of contour thicknesses (one per segment).
        /// Points are connected sequentially: p1→p2→p3→...→pn, matching the
        /// ContourThickness convention where thickness[i] belongs to the segment
        /// from point[i] to point[i+1].
        /// </summary>
        public static PolygonGraph FromSimplePolygon(List<Point> points, List<ContourThickness> thicknesses)
        {
            if (points == null || thicknesses == null)
                throw new ArgumentNullException();
            if (points.Count < 2)
                throw new ArgumentException("Need at least 2 points.");
            // For n points there are n - 1 segments. The last point is not joined back to the
            // first, so a closed outline needs the first point repeated as a separate node plus an
            // explicit closing edge.
            if (thicknesses.Count != points.Count - 1)
                throw new ArgumentException("Number of thickness entries must equal number of segments.");

            PolygonGraph graph = new PolygonGraph();
            List<PolygonNode> nodes = new List<PolygonNode>();
            foreach (Point p in points)
                nodes.Add(graph.AddNode(p));

            for (int i = 0; i < points.Count - 1; i++)
                graph.AddEdge(nodes[i], nodes[i + 1], thicknesses[i]);

            return graph;
        }

        // ============================================================
        // Area, Center & Principal Axes
        // ============================================================

        /// <summary>
        /// Checks if all points in this polygon are collinear (on one straight line).
        /// </summary>
        public bool ArePointsCollinear(double tolerance = 1e-10)
        {
            if (Nodes.Count < 2)
                return true;   // 0 or 1 points trivially collinear
            // Any two points lie on one line, so no tolerance test is needed.
            if (Nodes.Count == 2)
                return true;    // exactly 2 points: trivially collinear

            return PolygonComputer.ArePointsCollinear(
                Nodes.Values.Select(n => n.Point).ToList(), tolerance);
        }

        /// <summary>
        /// Checks if all points in this polygon are coplanar (lie on the same plane).
        /// </summary>
        public bool ArePointsCoplanar(double tolerance = 1e-10)
        {
            if (Nodes.Count < 3)
                return true;    // fewer than 3 points always lie on a plane

            return PolygonComputer.ArePointsCoplanar(
                Nodes.Values.Select(n => n.Point).ToList(), tolerance);
        }

        /// <summary>
        /// Tries to determine the plane containing all points of this polygon.
        /// </summary>
        public bool TryGetPlane(out Point planeNormal, out Point planePoint, double tolerance = 1e-10)
        {
            planeNormal = default(Point);
            planePoint = default(Point);

            // Below three points no plane is determined, so this returns false with both outputs
            // left at default.
            if (Nodes.Count < 3)
                return false;

            return PolygonComputer.TryGetPlane(
                Nodes.Values.Select(n => n.Point).ToList(),
                out planeNormal, out planePoint, tolerance);
        }

        /// <summary>
        /// Returns the plane normal if computable, otherwise returns the global Z axis as fallback.
        /// </summary>
        public Point GetPlaneNormalOrDefault(double tolerance = 1e-10)
        {
            if (TryGetPlane(out Point normal, out _, tolerance))
                return PointAlgorithms.Normalize(normal);
            // The fallback is also returned for collinear or non-coplanar points, whenever
            // TryGetPlane fails.
            return new Point(0.0, 0.0, 1.0);
        }

        /// <summary>
        /// Checks if this polygon forms a topologically closed loop (contour),
        /// i.e. whether the graph contains at least one cycle.
        /// </summary>
        public bool IsTopologicallyClosed()
        {
            return HasCycles();
        }

        /// <summary>
        /// Computes the area-averaged center and principal axes using the full second-moment tensor.
        /// Returns false if there are too few nodes or edges, the points are not planar,
        /// or the total area is zero.
        /// </summary>
        public bool ComputeAreaCenterAndPrincipalAxesFullTensor(
            out double totalArea, out Point areaCentre, out Point principalAxis1, out Point principalAxis2,
            out Point principalAxis3, double tolerance = 1e-10, bool numericallyStable = true)
        {
            totalArea = 0.0;
            areaCentre = default(Point);
            principalAxis1 = default(Point);
            principalAxis2 = default(Point);
            principalAxis3 = default(Point);

            if (Nodes.Count < 2 || Edges.Count < 1)
                return false;
            // For three or more nodes, coplanarity is checked first. TryGetPlane also fails for
            // fewer than three nodes, so with exactly two nodes this method always returns false.
            if (Nodes.Count >= 3 && !ArePointsCoplanar(tolerance))
                return false;
            if (!TryGetPlane(out Point planeNormal, out _, tolerance))
                return false;

            planeNormal = PointAlgorithms.Normalize(planeNormal);

            // First moments of area along the contour
            double momentX = 0.0;
            double momentY = 0.0;
            double momentZ = 0.0;

            foreach (PolygonEdge edge in Edges.Values)
            {
                double length = edge.GetLength();
                // Segments shorter than tolerance are skipped entirely. This prevents the
                // divisions by length below and leaves such segments out of the area and the
                // moments.
                if (length < tolerance)
                    continue;

                double thicknessBeg = edge.Thickness.ThicknessAtBeg;
                double thicknessEnd = edge.Thickness.ThicknessAtEnd;
                double thicknessSlope = (thicknessEnd - thicknessBeg) / length;
                // The area of a linearly tapering strip is the mean thickness times length.
                // Example: thicknesses 2 and 4 over length 10 give 30.
                totalArea += (thicknessBeg + thicknessEnd) / 2.0 * length;

                Point p1 = edge.Node1.Point;
                Point p2 = edge.Node2.Point;

                // Each coordinate is integrated as a linear function of arc length s, x(s) = x1 +
                // s·dx/L, weighted by t(s) = tBeg + s·slope over [0, L]. This gives the first
                // moment of area.
                momentX += ContourIntegration.IntegrateProductOfTwoLinearFunctions(
                    p1.X, (p2.X - p1.X) / length, thicknessBeg, thicknessSlope, length);
                momentY += ContourIntegration.IntegrateProductOfTwoLinearFunctions(
                    p1.Y, (p2.Y - p1.Y) / length, thicknessBeg, thicknessSlope, length);
                momentZ += ContourIntegration.IntegrateProductOfTwoLinearFunctions(
                    p1.Z, (p2.Z - p1.Z) / length, thicknessBeg, thicknessSlope, length);
            }

            if (totalArea < tolerance)
                return false;

            double centreX = momentX / totalArea;
            double centreY = momentY / totalArea;
            double centreZ = momentZ / totalArea;
            areaCentre = new Point(centreX, centreY, centreZ);

            principalAxis3 = planeNormal;

            // Local in-plane coordinate system
            Point reference = Math.Abs(planeNormal.Z) < 0.9 ? new Point(0.0, 0.0, 1.0) : new Point(1.0, 0.0, 0.0);
            Point axisU = PointAlgorithms.Normalize(PointAlgorithms.CrossProduct(planeNormal, reference));
            Point axisV = PointAlgorithms.Normalize(PointAlgorithms.CrossProduct(planeNormal, axisU));

            // Second moments of area in the plane, relative to the area centre
            double inertiaU = 0.0;
            double inertiaV = 0.0;
            double productUV = 0.0;

            foreach (PolygonEdge edge in Edges.Values)
            {
                double length = edge.GetLength();
                if (length < tolerance)
                    continue;

                double thicknessBeg = edge.Thickness.ThicknessAtBeg;
                double thicknessSlope = (edge.Thickness.ThicknessAtEnd - thicknessBeg) / length;

                Point d1 = new Point(edge.Node1.Point.X - centreX, edge.Node1.Point.Y - centreY, edge.Node1.Point.Z - centreZ);
                Point d2 = new Point(edge.Node2.Point.X - centreX, edge.Node2.Point.Y - centreY, edge.Node2.Point.Z - centreZ);

                double u1 = PointAlgorithms.DotProduct(d1, axisU);
                double uSlope = (PointAlgorithms.DotProduct(d2, axisU) - u1) / length;
                double v1 = PointAlgorithms.DotProduct(d1, axisV);
                double vSlope = (PointAlgorithms.DotProduct(d2, axisV) - v1) / length;

                inertiaU += ContourIntegration.IntegrateProductOfThreeLinearFunctions(
                    v1, vSlope, v1, vSlope, thicknessBeg, thicknessSlope, length);
                inertiaV += ContourIntegration.IntegrateProductOfThreeLinearFunctions(
                    u1, uSlope, u1, uSlope, thicknessBeg, thicknessSlope, length);
                // The product term is accumulated with a negative sign, so productUV holds minus
                // ∫u·v·t ds. The formulas for the angle and the eigenvector below use it with that
                // sign.
                productUV -= ContourIntegration.IntegrateProductOfThreeLinearFunctions(
                    u1, uSlope, v1, vSlope, thicknessBeg, thicknessSlope, length);
            }

            double cosine;
            double sine;

            if (numericallyStable)
            {
                // Rotation angle of the principal axes
                double twoProduct = 2.0 * productUV;
                double difference = inertiaU - inertiaV;
                // Atan2 returns an angle for any signs and also when the difference is zero, so no
                // division is needed. Halving maps the result into [-π/2, π/2].
                double angle = 0.5 * Math.Atan2(twoProduct, difference);
                double cosAngle = Math.Cos(angle);
                double sinAngle = Math.Sin(angle);

                double moment1 = inertiaU * cosAngle * cosAngle + twoProduct * cosAngle * sinAngle + inertiaV * sinAngle * sinAngle;
                double moment2 = inertiaU * sinAngle * sinAngle - twoProduct * cosAngle * sinAngle + inertiaV * cosAngle * cosAngle;

                // The angle from Atan2 can align with either the larger or the smaller moment.
                // When moment2 is larger, the axis is turned by 90°, so principalAxis1 always
                // carries the larger value of this quadratic form.
                if (moment1 >= moment2)
                {
                    cosine = cosAngle;
                    sine = sinAngle;
                }
                else
                {
                    cosine = -sinAngle;
                    sine = cosAngle;
                }
            }
            else
            {
                // Eigenvector of the 2x2 tensor for the largest eigenvalue
                double trace = inertiaU + inertiaV;
                double determinant = inertiaU * inertiaV - productUV * productUV;
                double discriminant = trace * trace / 4.0 - determinant;
                // Rounding can push the discriminant slightly negative for nearly equal
                // eigenvalues. Clamping to zero keeps Sqrt from returning NaN.
                if (discriminant < 0.0)
                    discriminant = 0.0;

                double lambda1 = trace / 2.0 + Math.Sqrt(discriminant);

                if (Math.Abs(productUV) > tolerance)
                {
                    cosine = lambda1 - inertiaV;
                    sine = productUV;
                }
                else if (Math.Abs(inertiaU - inertiaV) > tolerance)
                {
                    if (inertiaU < inertiaV)
                    {
                        cosine = 0.0;
                        sine = 1.0;
                    }
                    else
                    {
                        cosine = 1.0;
                        sine = 0.0;
                    }
                }
                else
                {
                    cosine = 1.0;
                    sine = 0.0;
                }

                double norm = Math.Sqrt(cosine * cosine + sine * sine);
                if (norm > tolerance)
                {
                    cosine /= norm;
                    sine /= norm;
                }
            }

            principalAxis1 = new Point(
                cosine * axisU.X + sine * axisV.X,
                cosine * axisU.Y + sine * axisV.Y,
                cosine * axisU.Z + sine * axisV.Z);
            principalAxis1 = PointAlgorithms.Normalize(principalAxis1);
            // principalAxis2 is the normal crossed with axis 1, so axes 1, 2 and 3 form a
            // right-handed set within the plane.
            principalAxis2 = PointAlgorithms.CrossProduct(principalAxis3, principalAxis1);
            principalAxis2 = PointAlgorithms.Normalize(principalAxis2);

            return true;
        }

        /// <summary>
        /// Computes the principal moments of inertia for the polygon.
        /// Returns false if no edges exist.
        /// </summary>
        public bool ComputePrincipalMomentsOfInertia(
            Point areaCentre, Point principalAxis1, Point principalAxis2,
            out double I1, out double I2, double tolerance = 1e-10)
        {
            I1 = 0.0;
            I2 = 0.0;

            // No edges means nothing to integrate. When edges exist but all are shorter than
            // tolerance, the method still returns true with I1 and I2 both zero.
            if (Edges.Count == 0)
                return false;

            foreach (PolygonEdge edge in Edges.Values)
            {
                double length = edge.GetLength();
                if (length < tolerance)
                    continue;

                double thicknessBeg = edge.Thickness.ThicknessAtBeg;
                double thicknessSlope = (edge.Thickness.ThicknessAtEnd - thicknessBeg) / length;

                Point d1 = new Point(
                    edge.Node1.Point.X - areaCentre.X,
                    edge.Node1.Point.Y - areaCentre.Y,
                    edge.Node1.Point.Z - areaCentre.Z);
                Point d2 = new Point(
                    edge.Node2.Point.X - areaCentre.X,
                    edge.Node2.Point.Y - areaCentre.Y,
                    edge.Node2.Point.Z - areaCentre.Z);

                // I1 integrates the squared distance along axis 2, which is the moment about axis
                // 1, and I2 the moment about axis 2. The given axes are used as passed and are not
                // normalized here.
                double coord2 = PointAlgorithms.DotProduct(d1, principalAxis2);
                double coord2Slope = (PointAlgorithms.DotProduct(d2, principalAxis2) - coord2) / length;
                double coord1 = PointAlgorithms.DotProduct(d1, principalAxis1);
                double coord1Slope = (PointAlgorithms.DotProduct(d2, principalAxis1) - coord1) / length;

                I1 += ContourIntegration.IntegrateProductOfThreeLinearFunctions(
                    coord2, coord2Slope, coord2, coord2Slope, thicknessBeg, thicknessSlope, length);
                I2 += ContourIntegration.IntegrateProductOfThreeLinearFunctions(
                    coord1, coord1Slope, coord1, coord1Slope, thicknessBeg, thicknessSlope, length);
            }

            return true;
        }

        /// <summary>
        /// Detects minimal cells (faces) in the planar polygon graph.
        /// A minimal cell is a closed loop of edges bounding a single face of the planar graph.
        /// Uses angular ordering of edges around each node and walks cycles along
        /// consecutive edges in counter-clockwise order to find all distinct regions.
        /// </summary>
        /// <returns>List of cells, where each cell is an ordered list of edges (forming a closed loop).</returns>
        public List<List<PolygonEdge>> DetectMinimalCells(double tolerance = 1e-10)
        {
            List<List<PolygonEdge>> cells = new List<List<PolygonEdge>>();
            if (Nodes.Count == 0 || Edges.Count == 0)
                return cells;

            // Get plane info for projecting to 2D
            if (!TryGetPlane(out Point planeNormal, out _, tolerance))
                return cells; // Not planar, no cells

            planeNormal = PointAlgorithms.Normalize(planeNormal);

            // Build a local 2D coordinate system on the plane
            (Point axisU, Point axisV) = ComputeInPlaneAxes(planeNormal);

            // For each node, sort its edges by angle in the plane (counter-clockwise)
            // Build sorted adjacency: nodeId -> list of (neighborNodeId, edgeId) sorted by angle
            Dictionary<int, List<(int neighborId, int edgeId)>> sortedAdjacency = BuildAngularAdjacency(axisU, axisV);

            // Build the "next half-edge" map:
            // For a half-edge (from → to), the next half-edge in the face traversal is
            // found by going to node "to" and picking the edge that comes immediately
            // before the reverse edge (to → from) in the angular ordering at "to".
            Dictionary<(int fromNode, int toNode), (int fromNode, int toNode)> nextHalfEdgeMap =
                BuildNextHalfEdgeMap(sortedAdjacency);

            // Traverse all half-edges to find cells
            HashSet<(int, int)> visitedHalfEdges = new HashSet<(int, int)>();

            foreach (var startHalfEdge in nextHalfEdgeMap.Keys)
            {
                if (visitedHalfEdges.Contains(startHalfEdge))
                    continue;

                // Walk around the face loop
                List<int> loopEdgeIds = new List<int>();
                List<int> loopNodeIds = new List<int>();
                var currentHalfEdge = startHalfEdge;

                do
                {
                    // A half-edge reached a second time within one walk ends the loop early. The
                    // collected edges then form an open chain rather than a closed face.
                    if (visitedHalfEdges.Contains(currentHalfEdge))
                        break; // Already traversed (shouldn't happen in valid data)

                    visitedHalfEdges.Add(currentHalfEdge);
                    loopNodeIds.Add(currentHalfEdge.fromNode);

                    // Find the edge ID for this half-edge
                    int edgeId = FindEdgeId(sortedAdjacency, currentHalfEdge.fromNode, currentHalfEdge.toNode);
                    if (edgeId >= 0)
                        loopEdgeIds.Add(edgeId);

                    if (!nextHalfEdgeMap.TryGetValue(currentHalfEdge, out var nextHE))
                        break;

                    currentHalfEdge = nextHE;

                    // Check if we've returned to start
                    if (currentHalfEdge.fromNode == startHalfEdge.fromNode &&
                        currentHalfEdge.toNode == startHalfEdge.toNode)
                        break;

                } while (loopEdgeIds.Count <= Edges.Count); // Safety bound

                // Only keep valid cells (at least 3 edges = triangle area) and filter the outer boundary.
                if (loopEdgeIds.Count < 3)
                    continue;

                // Compute signed area of the loop to determine orientation
                // CCW = positive area (these are the interior cells)
                // CW = negative area (this is typically the outer boundary traversed in the other direction)
                // We keep only CCW wound loops as cells (interior faces)
                var orderedPoints = loopNodeIds.Select(nid => Nodes[nid].Point).ToList();
                // The corner points are taken in walk order, from each half-edge's start node. The
                // loop is therefore treated as closing implicitly from its last point back to the
                // first.
                double signedArea = ComputeSignedLoopArea(orderedPoints, planeNormal);

                // Only faces with positive signed area about the normal are kept, so the loop
                // traversed in the opposite winding (the outer boundary) is dropped. Loops whose
                // area lies within tolerance of zero are dropped as well, whatever their winding.
                if (signedArea > tolerance) // CCW = interior cell
                {
                    // Distinct removes repeats when a walk runs along a dangling branch inside a
                    // face, which passes the same edge once in each direction. The returned edge
                    // order follows the walk's first visit to each edge.
                    var cellEdges = loopEdgeIds.Distinct()
                        .Select(eid => Edges[eid])
                        .ToList();
                    cells.Add(cellEdges);
                }
            }

            return cells;
        }

        /// <summary>
        /// Computes two orthogonal axes spanning the plane defined by the given normal.
        /// </summary>
        private static (Point axisU, Point axisV) ComputeInPlaneAxes(Point planeNormal)
        {
            // Pick a reference vector not parallel to the normal
            Point reference;
            if (Math.Abs(planeNormal.Z) < 0.9)
                reference = new Point(0, 0, 1);
            else
                reference = new Point(0, 1, 0);

            Point axisU = PointAlgorithms.Normalize(PointAlgorithms.CrossProduct(planeNormal, reference));
            Point axisV = PointAlgorithms.Normalize(PointAlgorithms.CrossProduct(planeNormal, axisU));

            return (axisU, axisV);
        }

        /// <summary>
        /// For each node, sorts incident edges by their angular position (counter-clockwise)
        /// projected onto the given in-plane axes.
        /// </summary>
        private Dictionary<int, List<(int neighborId, int edgeId)>> BuildAngularAdjacency(
            Point axisU, Point axisV)
        {
            Dictionary<int, List<(int neighborId, int edgeId)>> sortedAdjacency
                = new Dictionary<int, List<(int neighborId, int edgeId)>>();

            foreach (var nodeEntry in Nodes)
            {
                int nodeId = nodeEntry.Key;
                PolygonNode node = nodeEntry.Value;

                List<(int neighborId, int edgeId, double angle)> angularEntries
                    = new List<(int neighborId, int edgeId, double angle)>();

                foreach (PolygonEdge edge in node.Edges)
                {
                    PolygonNode? other = edge.GetOtherNode(node);
                    // An edge for which the node is not recognized as an endpoint is left out of
                    // that node's ordering.
                    if (other == null) continue;

                    Point direction = new Point(
                        other.Point.X - node.Point.X,
                        other.Point.Y - node.Point.Y,
                        other.Point.Z - node.Point.Z);

                    // Project onto the in-plane axes and compute angle
                    double projU = PointAlgorithms.DotProduct(direction, axisU);
                    double projV = PointAlgorithms.DotProduct(direction, axisV);
                    // Atan2 gives angles in (-π, π], so sorting runs counter-clockwise starting
                    // just after the negative U direction. Edges in the same direction sort in an
                    // unspecified relative order.
                    double angle = Math.Atan2(projV, projU);

                    angularEntries.Add((other.NodeId, edge.EdgeId, angle));
                }

                // Sort counter-clockwise (by increasing angle)
                angularEntries.Sort((a, b) => a.angle.CompareTo(b.angle));

                sortedAdjacency[nodeId] = angularEntries
                    .Select(e => (e.neighborId, e.edgeId))
                    .ToList();
            }

            return sortedAdjacency;
        }

        /// <summary>
        /// Builds the next-half-edge map for face traversal.
        /// For a half-edge (from → to), the next half-edge in the face traversal
        /// is (to → ...) where "..." is chosen as the edge immediately preceding
        /// the reverse edge (to → from) in the sorted angular ordering at "to".
        /// </summary>
        private static Dictionary<(int fromNode, int toNode), (int fromNode, int toNode)> BuildNextHalfEdgeMap(
            Dictionary<int, List<(int neighborId, int edgeId)>> sortedAdjacency)
        {
            Dictionary<(int fromNode, int toNode), (int fromNode, int toNode)> nextMap
                = new Dictionary<(int fromNode, int toNode), (int fromNode, int toNode)>();

            foreach (var (nodeId, sortedNeighbors) in sortedAdjacency)
            {
                int degree = sortedNeighbors.Count;

                for (int i = 0; i < degree; i++)
                {
                    // Half-edge arriving at this node from sortedNeighbors[i]
                    int incomingNeighbor = sortedNeighbors[i].neighborId;

                    // To preserve the face, when arriving at nodeId from incomingNeighbor,
                    // we must take the outgoing edge that was immediately clockwise (preceding direction)
                    // of the incoming edge in the counter-clockwise sorted adjacency list = index (i - 1 + degree) % degree.
                    int prevIdx = (i - 1 + degree) % degree;
                    int nextOutgoing = sortedNeighbors[prevIdx].neighborId;

                    // Keyed by the arriving half-edge (incomingNeighbor → nodeId), so every
                    // directed edge that ends at a node gets exactly one successor. If two edges
                    // join the same pair of nodes, both map to the same key and the later one
                    // overwrites the earlier, so parallel edges collapse to one half-edge pair
                    // here.
                    nextMap[(incomingNeighbor, nodeId)] = (nodeId, nextOutgoing);
                }
            }

            return nextMap;
        }

        /// <summary>
        /// Finds the edge ID connecting two adjacent nodes from the sorted adjacency data.
        /// </summary>
        private static int FindEdgeId(
            Dictionary<int, List<(int neighborId, int edgeId)>> sortedAdjacency,
            int fromNodeId, int toNodeId)
        {
            if (!sortedAdjacency.TryGetValue(fromNodeId, out var neighbors))
                return -1;

            foreach (var (neighborId, edgeId) in neighbors)
            {
                if (neighborId == toNodeId)
                    return edgeId;
            }

            return -1;
        }

        /// <summary>
        /// Computes the signed area of a polygon loop in 3D given its corner points
        /// and the plane normal. Positive = CCW, negative = CW (when viewed with normal pointing at you).
        /// Uses the cross-product (shoelace) approach: the signed area is half the sum of
        /// cross products of consecutive vertex-pairs, projected onto the plane normal.
        /// CCW loops have a positive area (normal pointing toward viewer / right-hand rule).
        /// </summary>
        private static double ComputeSignedLoopArea(List<Point> orderedNodes, Point planeNormal)
        {
            // Fewer than three points enclose no area, so zero is returned. Callers that compare
            // against a positive tolerance then reject such a loop.
            if (orderedNodes.Count < 3)
                return 0.0;

            // Use the standard approach: sum cross products relative to the first vertex,
            // then project onto the plane normal.
            Point v0 = orderedNodes[0];
            double signedAreaAccum = 0.0;

            int n = orderedNodes.Count;
            // Fan triangulation from v0: each term is twice the signed area of the triangle (v0,
            // p[i], p[i+1]). Example: the unit square (0,0),(1,0),(1,1),(0,1) with normal +Z gives
            // terms 1 + 1, halved to an area of 1.
            for (int i = 1; i < n - 1; i++)
            {
                Point ei = new Point(
                    orderedNodes[i].X - v0.X,
                    orderedNodes[i].Y - v0.Y,
                    orderedNodes[i].Z - v0.Z);

                Point ei1 = new Point(
                    orderedNodes[i + 1].X - v0.X,
                    orderedNodes[i + 1].Y - v0.Y,
                    orderedNodes[i + 1].Z - v0.Z);

                Point cross = PointAlgorithms.CrossProduct(ei, ei1);
                signedAreaAccum += PointAlgorithms.DotProduct(cross, planeNormal);
            }

            // With the standard right-hand rule: CCW loop viewed with normal toward viewer
            // gives positive cross products. The half-sum is positive for CCW loops.
            return signedAreaAccum / 2.0;
        }

        /// <summary>
        /// Detects surrounded cells — minimal cells where every edge is shared by at least two cells.
        /// Returns a list of all surrounded cells with their edges and neighbour cell indices.
        /// A cell is surrounded if none of its edges lies on the outer boundary.
        /// </summary>
        /// <returns>List of surrounded cell info: where each entry contains the cell index,
        /// the edges forming the cell, and the indices of neighbouring cells.</returns>
        public List<SurroundedCellInfo> DetectSurroundedCells(double tolerance = 1e-10)
        {
            List<SurroundedCellInfo> result = new List<SurroundedCellInfo>();

            List<List<PolygonEdge>> allCells = DetectMinimalCells(tolerance);
            // With a single kept face, no edge can be shared by two faces, so no cell can qualify.
            // Returning early skips building the map.
            if (allCells.Count < 2)
                return result; // Not enough cells to have surrounded cells

            // Build a map: edgeId -> list of cell indices that contain this edge
            Dictionary<int, List<int>> edgeToCellMap = new Dictionary<int, List<int>>();
            for (int ci = 0; ci < allCells.Count; ci++)
            {
                foreach (PolygonEdge edge in allCells[ci])
                {
                    if (!edgeToCellMap.TryGetValue(edge.EdgeId, out var containingCells))
                    {
                        containingCells = new List<int>();
                        edgeToCellMap[edge.EdgeId] = containingCells;
                    }
                    containingCells.Add(ci);
                }
            }

            // A cell is surrounded if ALL of its edges are shared by at least 2 cells
            for (int ci = 0; ci < allCells.Count; ci++)
            {
                List<PolygonEdge> cellEdges = allCells[ci];
                bool allInner = true;

                foreach (PolygonEdge edge in cellEdges)
                {
                    // The missing-key branch cannot trigger for edges that come from allCells,
                    // because every cell edge was registered above. A count below 2 marks an edge
                    // that belongs to only one kept face, which means it lies on the outer
                    // boundary or on a dangling loop.
                    if (!edgeToCellMap.TryGetValue(edge.EdgeId, out var containingCells) ||
                        containingCells.Count < 2)
                    {
                        allInner = false;
                        break;
                    }
                }

                if (allInner)
                {
                    // Find neighbour cells (other cells that share edges)
                    HashSet<int> neighbours = new HashSet<int>();
                    foreach (PolygonEdge edge in cellEdges)
                    {
                        foreach (int otherCi in edgeToCellMap[edge.EdgeId])
                        {
                            if (otherCi != ci)
                                neighbours.Add(otherCi);
                        }
                    }

                    // CellIndex refers to a position in the list DetectMinimalCells produced for
                    // this call. The list is rebuilt on every call, so the index is only
                    // meaningful together with the same graph state.
                    result.Add(new SurroundedCellInfo
                    {
                        CellIndex = ci,
                        CellEdges = cellEdges,
                        NeighbourCellIndices = neighbours.OrderBy(i => i).ToList(),
                        TotalCellCount = allCells.Count
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if the polygon contains at least one surrounded cell.
        /// </summary>
        public bool HasSurroundedCells(double tolerance = 1e-10)
        {
            List<List<PolygonEdge>> allCells = DetectMinimalCells(tolerance);
            // Same early exit as in DetectSurroundedCells: a single face cannot have every edge
            // shared by two faces.
            if (allCells.Count < 2)
                return false;

            // Build edge-to-cell map
            Dictionary<int, int> edgeToCellCount = new Dictionary<int, int>();
            for (int ci = 0; ci < allCells.Count; ci++)
            {
                foreach (PolygonEdge edge in allCells[ci])
                {
                    if (edgeToCellCount.ContainsKey(edge.EdgeId))
                        edgeToCellCount[edge.EdgeId]++;
                    else
                        edgeToCellCount[edge.EdgeId] = 1;
                }
            }

            // Check if any cell has ALL edges shared by at least 2 cells
            for (int ci = 0; ci < allCells.Count; ci++)
            {
                bool allInner = true;
                foreach (PolygonEdge edge in allCells[ci])
                {
                    if (!edgeToCellCount.TryGetValue(edge.EdgeId, out int count) || count < 2)
                    {
                        allInner = false;
                        break;
                    }
                }
                if (allInner)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Represents information about a surrounded cell in the polygon graph.
        /// </summary>
        public class SurroundedCellInfo
        {
            /// <summary>
            /// Index of this surrounded cell in the cell list.
            /// </summary>
            public int CellIndex { get; set; }

            /// <summary>
            /// The edges that form this surrounded cell.
            /// </summary>
            public List<PolygonEdge> CellEdges { get; set; } = new List<PolygonEdge>();

            /// <summary>
            /// Indices of neighbour cells (cells that share at least one edge with this cell).
            /// </summary>
            public List<int> NeighbourCellIndices { get; set; } = new List<int>();

            /// <summary>
            /// Total number of cells detected in the graph.
            /// </summary>
            public int TotalCellCount { get; set; }
        }
    }
}
