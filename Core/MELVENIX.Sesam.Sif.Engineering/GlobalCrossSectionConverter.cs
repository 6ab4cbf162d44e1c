using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Engineering;

    /// <summary>
    /// Converts a GlobalCrossSection's CurveGeometries (3D line segments) into
    /// a PolygonGraph (2D topology grid) suitable for 2D finite element analysis.
    /// </summary>
    public static class GlobalCrossSectionConverter
    {
        /// <summary>
        /// Convert a GlobalCrossSection into a PolygonGraph
        /// </summary>
        /// <param name="gcs">The global cross-section with curve geometries</param>
        /// <param name="tolerance">Distance tolerance for node merging [m].
        ///     If null, uses gcs.Topology.NodeMergingTolerance if set (&gt;0), otherwise defaults to
        ///     1e-6 * gcs.CharacteristicDiameter.</param>
        /// <returns>A PolygonGraph with nodes and edges representing the topology</returns>
        public static PolygonGraph ToPolygonGraph(GlobalCrossSection gcs, double? tolerance = null)
        {
            if (gcs == null) throw new ArgumentNullException(nameof(gcs));

            // An explicit argument wins, then a positive stored tolerance, then a value scaled
            // from the diameter. The floor of 1e-12 keeps the fallback tolerance above zero when
            // the diameter is zero.
            double mergeTol = tolerance ?? (gcs.Topology.NodeMergingTolerance > 0
                ? gcs.Topology.NodeMergingTolerance
                : 1e-6 * Math.Max(gcs.CharacteristicDiameter, 1e-12));

            var graph = new PolygonGraph();
            // The grid cell size equals the merge tolerance, which lets a 3x3x3 cell search find
            // every node within that distance.
            var spatialIndex = new SpatialGridIndex(mergeTol);
            var seenEdges = new HashSet<(int, int)>();

            foreach (var curve in gcs.CurveGeometries)
            {
                // Endpoints closer than the tolerance resolve to the same node, which is what
                // joins separate curves into one graph.
                var node1 = FindOrCreate(graph, spatialIndex, curve.StartPoint, mergeTol);
                var node2 = FindOrCreate(graph, spatialIndex, curve.EndPoint, mergeTol);

                // A curve whose two ends merge into one node would form a self-loop, so it is
                // dropped.
                if (node1.NodeId == node2.NodeId) continue;

                // The key is ordered so that A-B and B-A count as the same edge; only the first
                // curve's thickness is kept for a duplicate.
                var edgeKey = (Math.Min(node1.NodeId, node2.NodeId), Math.Max(node1.NodeId, node2.NodeId));
                if (!seenEdges.Add(edgeKey)) continue;

                var thickness = new ContourThickness
                {
                    ThicknessAtBeg = curve.ThicknessAtStart,
                    ThicknessAtEnd = curve.ThicknessAtEnd
                };

                graph.AddEdge(node1, node2, thickness);
            }

            return graph;
        }

        /// <summary>
        /// Resolve T-junctions by splitting edges at points where another node lies on them.
        /// Repeats until no T-junctions remain.
        /// </summary>
        /// <param name="graph">The topology graph to modify</param>
        /// <param name="tolerance">Distance tolerance</param>
        public static void ResolveTJunctions(PolygonGraph graph, double tolerance)
        {
            if (graph == null) throw new ArgumentNullException(nameof(graph));

            bool changed;
            do
            {
                changed = false;
                // Only free ends, nodes with exactly one edge, can form a T-junction against
                // another edge.
                var endpoints = graph.Nodes.Values.Where(n => n.Edges.Count == 1).ToList();

                foreach (var endpoint in endpoints)
                {
                    // A snapshot is taken because a split changes graph.Edges during the scan.
                    var allEdges = graph.Edges.Values.ToList();

                    foreach (var edge in allEdges)
                    {
                        // Skip edges containing the endpoint
                        if (edge.Node1.NodeId == endpoint.NodeId || edge.Node2.NodeId == endpoint.NodeId)
                            continue;

                        double edgeLen = edge.GetLength();
                        // Edges shorter than the tolerance are skipped, which also avoids dividing
                        // by a near-zero length below.
                        if (edgeLen < tolerance)
                            continue;

                        // Vector from node1 to node2 of edge
                        double dx = edge.Node2.Point.X - edge.Node1.Point.X;
                        double dy = edge.Node2.Point.Y - edge.Node1.Point.Y;
                        double dz = edge.Node2.Point.Z - edge.Node1.Point.Z;

                        // Vector from node1 of edge to endpoint
                        double epx = endpoint.Point.X - edge.Node1.Point.X;
                        double epy = endpoint.Point.Y - edge.Node1.Point.Y;
                        double epz = endpoint.Point.Z - edge.Node1.Point.Z;

                        // Projection parameter
                        double t = (epx * dx + epy * dy + epz * dz) / (edgeLen * edgeLen) * edgeLen;

                        // Check if endpoint projects inside the edge (with tolerance)
                        if (t <= tolerance || t >= edgeLen - tolerance)
                            continue; // Projects outside or at node

                        // Compute the closest point on the edge
                        double cx = edge.Node1.Point.X + dx / edgeLen * t;
                        double cy = edge.Node1.Point.Y + dy / edgeLen * t;
                        double cz = edge.Node1.Point.Z + dz / edgeLen * t;

                        // Check distance to closest point
                        double distToClosest = Math.Sqrt(
                            (endpoint.Point.X - cx) * (endpoint.Point.X - cx) +
                            (endpoint.Point.Y - cy) * (endpoint.Point.Y - cy) +
                            (endpoint.Point.Z - cz) * (endpoint.Point.Z - cz));

                        if (distToClosest >= tolerance)
                            continue; // Not close enough

                        // T-junction found! Split the edge at the endpoint
                        var newThickness1 = new ContourThickness
                        {
                            ThicknessAtBeg = edge.Thickness.ThicknessAtBeg,
                            ThicknessAtEnd = edge.Thickness.ThicknessAtBeg + (edge.Thickness.ThicknessAtEnd - edge.Thickness.ThicknessAtBeg) * (t / edgeLen)
                        };
                        var newThickness2 = new ContourThickness
                        {
                            ThicknessAtBeg = newThickness1.ThicknessAtEnd,
                            ThicknessAtEnd = edge.Thickness.ThicknessAtEnd
                        };

                        // Remove old edge
                        var node1 = edge.Node1;
                        var node2 = edge.Node2;
                        node1.Edges.Remove(edge);
                        node2.Edges.Remove(edge);
                        // The old edge is unlinked from both nodes and from the graph before its
                        // replacements are added, so nothing keeps a reference to it.
                        graph.Edges.Remove(edge.EdgeId);

                        // Add two new edges
                        graph.AddEdge(node1, endpoint, newThickness1);
                        graph.AddEdge(endpoint, node2, newThickness2);

                        changed = true;
                        // Once the endpoint gains a second edge it is no longer free, and the edge
                        // list is stale, so the scan restarts from a fresh endpoint list.
                        break; // Restart outer loop since graph changed
                    }

                    if (changed)
                        break; // Restart outer loop
                }
            } while (changed);
        }

        /// <summary>
        /// Validate the converted topology against the original GCS properties.
        /// </summary>
        /// <param name="graph">The converted polygon graph</param>
        /// <param name="gcs">The original global cross-section</param>
        /// <param name="areaTolerance">Relative area tolerance</param>
        /// <param name="geometricTolerance">Geometric tolerance for node merging and zero-length edges</param>
        /// <returns>List of validation issues (empty if all checks pass)</returns>
        public static List<string> Validate(PolygonGraph graph, GlobalCrossSection gcs,
            double areaTolerance = 1e-4, double geometricTolerance = 1e-10)
        {
            if (graph == null) throw new ArgumentNullException(nameof(graph));
            if (gcs == null) throw new ArgumentNullException(nameof(gcs));

            var issues = new List<string>();

            // V1: Planarity — all nodes must lie in one plane
            if (graph.Nodes.Count >= 3 && !graph.ArePointsCoplanar(geometricTolerance))
            {
                // Fewer than three nodes always lie in a plane, so the check is skipped for them.
                issues.Add($"V1: Not all nodes are coplanar.");
            }

            // V2: Connected components match
            if (gcs.Topology.ConnectedComponentCount > 0)
            {
                int graphComponents = graph.GetConnectedComponents().Count;
                if (graphComponents != gcs.Topology.ConnectedComponentCount)
                {
                    issues.Add($"V2: Connected component count mismatch: " +
                                 $"graph={graphComponents}, GCS={gcs.Topology.ConnectedComponentCount}.");
                }
            }

            // V3: Area within tolerance — sum of graph edge trapezoid areas vs GCS area
            // The graph only contains edges from CurveGeometries (skip PointGeometries).
            // The GCS area includes PointGeometry contributions, which are excluded here.
            if (graph.Edges.Count > 0 && gcs.Properties.Area > geometricTolerance)
            {
                double pointGeomArea = gcs.PointGeometries.Sum(p => p.CrossSectionArea);
                // Point geometries add area without edges, so their area is subtracted before
                // comparing with the edge sum.
                double expectedCurveArea = gcs.Properties.Area - pointGeomArea;
                // A non-positive remainder leaves nothing to compare against, so the check is
                // skipped to avoid dividing by zero.
                if (expectedCurveArea > geometricTolerance)
                {
                    double graphArea = graph.GetTotalArea();
                    double relativeError = Math.Abs(graphArea - expectedCurveArea) / expectedCurveArea;
                    if (relativeError > areaTolerance)
                    {
                        issues.Add($"V3: Area mismatch: graph={graphArea:G6}, " +
                                     $"expected={expectedCurveArea:G6}, " +
                                     $"relative error={relativeError:G4}.");
                    }
                }
            }

            // V4: No isolated nodes
            foreach (var node in graph.Nodes.Values)
            {
                if (node.Edges.Count == 0)
                {
                    issues.Add($"V4: Isolated node detected (NodeId={node.NodeId}).");
                    // Only the first offending item is reported for each check.
                    break;
                }
            }

            // V5: No zero/negative thickness
            foreach (var edge in graph.Edges.Values)
            {
                if (edge.Thickness.ThicknessAtBeg <= 0 || edge.Thickness.ThicknessAtEnd <= 0)
                {
                    issues.Add($"V5: Non-positive thickness on EdgeId={edge.EdgeId}: " +
                                 $"Beg={edge.Thickness.ThicknessAtBeg}, End={edge.Thickness.ThicknessAtEnd}.");
                    break;
                }
            }

            // V6: No degenerate edges (zero length)
            foreach (var edge in graph.Edges.Values)
            {
                if (edge.GetLength() <= geometricTolerance)
                {
                    issues.Add($"V6: Zero-length edge detected (EdgeId={edge.EdgeId}).");
                    break;
                }
            }

            return issues;
        }

        // ======================== PRIVATE HELPERS ========================

        /// <summary>
        /// Find an existing node within merging tolerance, or create a new one.
        /// Uses a spatial grid for efficient nearest-neighbor search.
        /// </summary>
        private static PolygonNode FindOrCreate(PolygonGraph graph, SpatialGridIndex spatialIndex,
            Point3D position, double tolerance)
        {
            // The first match within tolerance is returned, which is not necessarily the closest
            // one.
            var existing = spatialIndex.FindNearest(position, tolerance);
            if (existing != null)
                return existing;

            var point = new Point(position.X, position.Y, position.Z);
            var newNode = graph.AddNode(point);
            spatialIndex.Insert(position, newNode);
            return newNode;
        }

        /// <summary>
        /// A uniform 3D hash grid for O(1) nearest-point lookup within a tolerance radius.
        /// Cell size should be ≥ tolerance so that a 3x3x3 neighbourhood is sufficient.
        /// </summary>
        private sealed class SpatialGridIndex
        {
            private readonly double _cellSize;
            private readonly double _inverseCellSize;
            private readonly Dictionary<(int, int, int), List<(Point3D Position, PolygonNode Node)>> _grid;

            public SpatialGridIndex(double cellSize)
            {
                // A non-positive size falls back to 1e-10, which keeps the inverse finite.
                _cellSize = cellSize > 0 ? cellSize : 1e-10;
                _inverseCellSize = 1.0 / _cellSize;
                _grid = new Dictionary<(int, int, int), List<(Point3D, PolygonNode)>>();
            }

            /// <summary>
            /// Math.Floor puts negative coordinates into the correct cell; truncation would fold
            /// -0.5 and 0.5 into the same cell 0.
            /// </summary>
            private int CellIndex(double value) => (int)Math.Floor(value * _inverseCellSize);

            /// <summary>
            /// Insert a position+node into the grid.
            /// </summary>
            public void Insert(Point3D position, PolygonNode node)
            {
                var key = (CellIndex(position.X), CellIndex(position.Y), CellIndex(position.Z));
                if (!_grid.TryGetValue(key, out var list))
                {
                    list = new List<(Point3D, PolygonNode)>(4);
                    _grid[key] = list;
                }
                list.Add((position, node));
            }

            /// <summary>
            /// Find the nearest node within the given tolerance; return null if none found.
            /// </summary>
            public PolygonNode? FindNearest(Point3D position, double tolerance)
            {
                int cx = CellIndex(position.X);
                int cy = CellIndex(position.Y);
                int cz = CellIndex(position.Z);
                double tolSq = tolerance * tolerance;

                // Searching only the neighbouring cells is enough only while the tolerance does
                // not exceed the cell size.
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                        for (int dz = -1; dz <= 1; dz++)
                        {
                            var key = (cx + dx, cy + dy, cz + dz);
                            if (!_grid.TryGetValue(key, out var list)) continue;
                            for (int i = 0; i < list.Count; i++)
                            {
                                var (pos, node) = list[i];
                                double ddx = position.X - pos.X;
                                double ddy = position.Y - pos.Y;
                                double ddz = position.Z - pos.Z;
                                // The comparison is strict and squared, so a point exactly at the
                                // tolerance distance is not merged.
                                if (ddx * ddx + ddy * ddy + ddz * ddz < tolSq)
                                    return node;
                            }
                        }

                return null;
            }
        }
    }
