using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Graph;
using MELVENIX.Sesam.Sif.Graph;
using static MELVENIX.Sesam.Sif.Graph.GraphAlgorithmsSparse;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// These static function contains the core functions for extraction of hot spot patch and preperation for the FatigueExtrapolateManager. 
    /// </summary>
    public static class FatigueModelVerifierStatic
    {
        /// <summary>
        ///     Dimension tolerance..
        /// </summary>
        private const double DimensionTolerance = 1e-6;

        /// <summary>
        /// Create the first dimension, for creation of first line and the following dimensions.
        /// </summary>
        /// <param name="node">The first node (i.e. the hot spot node) in the first dimension</param>
        /// <param name="nodeGcoord">The coordinates for the first node.</param>
        /// <returns>A list of dimensions. There will be one or more dimensions in the creation of first line, and the next dimensions are created in the ComputeTheElementLevels function.</returns>
        public static List<FatigueExtrapolateDimension> CreateDimensions(int node, Gcoord nodeGcoord)
        {
            List<FatigueExtrapolateDimension> dimensions = new List<FatigueExtrapolateDimension>
            {
                new(node, 0)
            };
            return dimensions;
        }

        /// <summary>
        /// The start nodes are the neighbour nodes on each side of the hot spot node
        /// The start node set are format dependent. For SESAM format 1x2, 
        /// if both neighbour nodes do not have an element indice then a special treatment is required (see implementation in ComputeTheStartNodeSetFor1X2). 
        /// For all other format start nodes are computed in different ways, depending on formats.
        /// </summary>
        /// <param name="hotSpotNode">The chosen hot spot node for the hot spot patch.</param>
        /// <param name="listOfEdges">List of edges which may lie in the hot spot patch, starting from the hot spot node.</param>
        /// <param name="sesamFatigueHotSpotPatchType">The hot spot patch type. May be: 1x1 of 2x2, or 1x2 of 2x1.</param>
        /// <param name="weldNormalLineDirection">The unit vector noramal to the weld line.</param>
        /// <param name="weldLineDirection">The unit vector parallell to the weld line.</param>
        /// <param name="sortedListOfGcoord">A sorted dictionary of Gcoord's - a generic node list.</param>
        /// <returns>The start nodes.</returns>
        public static List<int> ComputeTheStartNodeSet(int hotSpotNode, LinkedList<ISifIndex> listOfEdges, CoreDefinitions.SesamFatigueHotSpotPatchType sesamFatigueHotSpotPatchType, Point weldNormalLineDirection, Point weldLineDirection, SortedDictionary<int, Gcoord> sortedListOfGcoord)
        {
            // Each entry is (which end of the edge is the hot spot: 1 = first, 2 = second, first
            // node, second node). The order follows listOfEdges, so the 2X2 and 1X2 helpers depend
            // on that order.
            List<(int, int, int)> edgePair = new List<(int, int, int)>();
            foreach (ISifIndex edge in listOfEdges)
            {
                if (edge.FirstIndex == hotSpotNode) edgePair.Add((1, edge.FirstIndex, edge.SecndIndex));
                if (edge.SecndIndex == hotSpotNode) edgePair.Add((2, edge.FirstIndex, edge.SecndIndex));
            }
            // Exactly two edges must touch the hot spot node, one on each side. Zero, one or three
            // or more matches, or any other patch type, fall through to the exception below.
            if (edgePair.Count == 2)
            {
                if (sesamFatigueHotSpotPatchType == CoreDefinitions.SesamFatigueHotSpotPatchType.Two_x_Two_Type ||
                    sesamFatigueHotSpotPatchType == CoreDefinitions.SesamFatigueHotSpotPatchType.Two_x_One_Type)
                    return ComputeTheStartNodeSetFor2X2(edgePair);
                if (sesamFatigueHotSpotPatchType == CoreDefinitions.SesamFatigueHotSpotPatchType.One_x_Two_Type ||
                    sesamFatigueHotSpotPatchType == CoreDefinitions.SesamFatigueHotSpotPatchType.One_x_Two_And_A_Half_Type)
                    return ComputeTheStartNodeSetFor1X2(hotSpotNode, edgePair, weldNormalLineDirection, weldLineDirection, sortedListOfGcoord);
            }
            throw new ApplicationException("FatigueModelVerifierStatic.ComputeTheStartNodeSet -- Cannot find start node set -- data structure problem.");
        }

        private static List<int> ComputeTheStartNodeSetFor2X2(List<(int index, int firstIndex, int secndIndex)> edgePair)
        {
            // Only the order (edge ending at the hot spot, then edge starting at it) is accepted.
            // The result is left neighbour, hot spot, right neighbour, e.g. edges (7,12) and
            // (12,19) give [7, 12, 19].
            if (edgePair[0].index == 2 && edgePair[1].index == 1) return [edgePair[0].firstIndex, edgePair[0].secndIndex, edgePair[1].secndIndex];
            throw new ApplicationException("FatigueModelVerifierStatic.ComputeTheStartNodeSetFor2X2 -- Cannot find start node set -- data structure problem.");
        }

        private static List<int> ComputeTheStartNodeSetFor1X2(int hotSpotNode, List<(int index, int firstIndex, int secndIndex)> edgePair, Point weldNormalLineDirection, Point weldLineDirection, SortedDictionary<int, Gcoord> sortedListOfGcoord)
        {
            // i and k are the two neighbours and j is the hot spot node, because edgePair[0] ends
            // at the hot spot and edgePair[1] starts at it.
            if (edgePair[0].index == 2 && edgePair[1].index == 1)
            {
                int i = edgePair[0].firstIndex;
                int j = edgePair[0].secndIndex;
                int k = edgePair[1].secndIndex;
                    
                Gcoord gCoordI = sortedListOfGcoord[i];
                Gcoord gcoordJ = sortedListOfGcoord[j];
                Gcoord gcoordK = sortedListOfGcoord[k];

                // Both vectors are measured from the hot spot j, so ik runs from j to k and ij
                // from j to i, whatever the names say. Normalizing makes the dot products
                // direction cosines, which are comparable whatever the edge lengths.
                Point ik = PointAlgorithms.Normalize(new Point(gcoordK.Xcoord - gcoordJ.Xcoord, gcoordK.Ycoord - gcoordJ.Ycoord, gcoordK.Zcoord - gcoordJ.Zcoord));
                Point ij = PointAlgorithms.Normalize(new Point(gCoordI.Xcoord - gcoordJ.Xcoord, gCoordI.Ycoord - gcoordJ.Ycoord, gCoordI.Zcoord - gcoordJ.Zcoord));
                double dotProductIk = PointAlgorithms.DotProduct(weldNormalLineDirection, ik);
                double dotProductIj = PointAlgorithms.DotProduct(weldNormalLineDirection, ij);

                // The neighbour whose edge is closer to parallel with the weld normal is dropped,
                // and the start set keeps the hot spot and the neighbour that lies more along the
                // weld line. For example, |cos| 0.1 for k against 0.9 for i keeps k.
                if (Math.Abs(dotProductIk) < Math.Abs(dotProductIj))
                {
                   return new List<int>() { hotSpotNode, k };
                }
                if (Math.Abs(dotProductIk) > Math.Abs(dotProductIj))
                {
                   return new List<int>() { hotSpotNode, i };
                }
                // Equal cosines, such as both edges at 45 degrees to the normal, give no basis for
                // a choice, so the method throws instead of picking one at random.
                throw new ApplicationException("FatigueModelVerifierStatic.ComputeTheStartNodeSetFor1x2 -- Cannot find start node set. Cannot distinguish neighbour nodes.");
            }
            throw new ApplicationException("FatigueModelVerifierStatic.ComputeTheStartNodeSetFor1x2 -- Cannot find start node set -- data structure problem.");
        }

        /// <summary>
        /// Initliaze the node marker matrix. This matrix is used in the GrabElements algorithm.
        /// All nodes in the graph are initialized with Colours.White.
        /// The hot spot node is initialized with Colours.Black.
        /// </summary>
        /// <param name="nodeElementConnectivity">Node to element adjacency structure.</param>
        /// <param name="listOfEdges">The list of edges (parametric lines - elm lines) from the hot spot patch extracted by function NetOpenAnalaysis.ExtractData.
        /// The first node in each edge is the hot spot node. Second node the first neighbour node.</param>
        /// <returns>The node marker matrix.</returns>
        public static SortedDictionary<int, Colours> ComputeNodeMarker(Adjacency nodeElementConnectivity, LinkedList<ISifIndex> listOfEdges)
        {
            // Every node that has at least one element starts White. A node missing from
            // nodeElementConnectivity has no key, and a later indexer lookup on it would throw.
            Dictionary<int, Colours> nodeMarker = nodeElementConnectivity.ToDictionary(node => node.Key, node => Colours.White);

            foreach (ISifIndex edge in listOfEdges)
            {
                // Only FirstIndex is marked, because every edge here is expected to start at the
                // hot spot. A duplicate FirstIndex just marks the same key Black again.
                nodeMarker[edge.FirstIndex] = Colours.Black;
            }
            return new SortedDictionary<int, Colours>(nodeMarker);
        }

        /// <summary>
        /// Initliaze the node marker matrix. This matrix is used in the GrabElements algorithm.
        /// All nodes in the graph are initialized with Colours.White.
        /// The start nodes are initialized with Colours.Black.
        /// </summary>
        /// <param name="nodeElementConnectivity">Node to element adjacency structure.</param>
        /// <param name="startNodes">The start node set computed by FatigueModelVerifierStatic.ComputeTheStartNodeSet</param>
        /// <returns>The node marker matrix.</returns>
        public static SortedDictionary<int, Colours> ComputeNodeMarker(Adjacency nodeElementConnectivity, List<int> startNodes)
        {
            // Same White start as the edge-based overload. Start nodes not present in the
            // connectivity are added as new keys by the assignment below, not rejected.
            Dictionary<int, Colours> nodeMarker = nodeElementConnectivity.ToDictionary(node => node.Key, node => Colours.White);

            foreach (int node in startNodes)
            {
                nodeMarker[node] = Colours.Black;
            }
            return new SortedDictionary<int, Colours>(nodeMarker);
        }

        /// <summary>
        /// This function determines the continuity point for the given hot spot patch.
        /// </summary>
        /// <param name="dimensions">The list of dimensions for the hot spot patch. The nodes listed are the nodes on the first layers to the
        /// left of the hot spot.</param>
        /// <param name="hotSpotNode">The hot spot node.</param>
        /// <param name="weldNormalLineDirection">The unit normal to the weld line. This is used to determine which layer neighbour node
        /// is closest to the normal direction, and thus can be regarded as an extension of the hot spot patch.</param>
        /// <param name="sortedListOfGcoord">A sorted list of node number and coordinates for the finite element model.</param>
        /// <param name="nodeMarker">The node marker matrix.</param>
        /// <param name="graph">The undirected acyclic graph of the finite element model.</param>
        /// <param name="elementNodeConnectivity">The elment to node connectivity matrix.</param>
        /// <param name="nodeElementConnectivity">The node to element conectivity matrix.</param>
        /// <returns>A continuity point node number greater than zero - if the one-x-two-and-a-half SESAM patch type suddenly ends in a three-x-three patch type or one-x-one patch type. All other patch types are legal, and zero is returned.</returns>
        public static int ComputeTheContinuityPointNode(List<FatigueExtrapolateDimension> dimensions,
            int hotSpotNode, Point weldNormalLineDirection, SortedDictionary<int, Gcoord> sortedListOfGcoord,
            SortedDictionary<int, Colours> nodeMarker, AdjacencyStructure graph,
            Adjacency elementNodeConnectivity, Adjacency nodeElementConnectivity)
        {
            // White neighbours are those not yet claimed as start nodes. If there are none, the
            // patch already closes on the start set and 0 is returned as "no continuity point".
            List<int> solutionNodes = new List<int>();
            IReadOnlyList<int> hotSpotNeighbours = graph.GetListOfNeighbours(hotSpotNode);
            foreach (int node in hotSpotNeighbours)
            {
                if (nodeMarker[node] == Colours.White)
                {
                    solutionNodes.Add(node);
                }
            }

            if (solutionNodes.Count >= 1)
            {
                // This lookup is done once, outside the loops, so the element list of the hot spot
                // is shared by every candidate.
                if (!nodeElementConnectivity.TryGetValue(hotSpotNode, out var connectedElements))
                {
                    throw new ApplicationException("FatigueModelVerifierStatic.ComputeTheContinuityPointNode -- Cannot find connected elements for hot spot node: " + hotSpotNode.ToString(CultureInfo.InvariantCulture));
                }

                List<int> temporaryNodes = new List<int>();
                foreach (int node in solutionNodes)
                {
                    foreach (int element in connectedElements.Neighbours)
                    {
                        if (!elementNodeConnectivity.TryGetValue(element, out var connectedNodes))
                        {
                            throw new ApplicationException("FatigueModelVerifierStatic.ComputeTheContinuityPointNode -- Cannot find connected nodes for element: " + element.ToString(CultureInfo.InvariantCulture));
                        }
                        if (connectedNodes.Neighbours.Contains(node))
                        {
                            // Only triangles (3 nodes) and quadrilaterals (4 nodes) are supported.
                            // Any other element touching both the hot spot and a candidate stops
                            // the search.
                            if (!(connectedNodes.Neighbours.Count == 3 || connectedNodes.Neighbours.Count == 4))
                                throw new ApplicationException("FatigueModelVerifierStatic.ComputeTheContinuityPointNode -- Illegal number of connected nodes for hot spot node: " + hotSpotNode.ToString(CultureInfo.InvariantCulture));
                            // In a triangle every pair of nodes shares an edge, so a candidate in
                            // the same triangle is always connected to the hot spot by an element
                            // edge.
                            if (connectedNodes.Neighbours.Count == 3)
                            {
                                if (!temporaryNodes.Contains(node))
                                {
                                    temporaryNodes.Add(node);
                                }
                            }
                            else
                            {
                                // Indices are made 1-based for the quadrilateral line lookup. In a
                                // quad, nodes 1 and 3 or 2 and 4 are diagonal, which is not a mesh
                                // edge, so those candidates are skipped.
                                int nodeIndexHotSpot = connectedNodes.Neighbours.IndexOf(hotSpotNode) + 1;
                                int nodeIndexNeighbour = connectedNodes.Neighbours.IndexOf(node) + 1;

                                var elementLine = Gelmnt1.GetElementLineBasicQuadrilaterals(nodeIndexHotSpot, nodeIndexNeighbour);
                                if (elementLine != CoreDefinitions.ElementLine.Diagonal && !temporaryNodes.Contains(node))
                                {
                                    temporaryNodes.Add(node);
                                }
                            }
                        }
                    }
                }
                // Every White neighbour reached the hot spot only through a quad diagonal, or not
                // through a shared element at all, so no continuity edge exists.
                if (temporaryNodes.Count == 0)
                {
                    // Something is wrong;
                    // 1. Element marker is wrong.
                    // 2. Element node connectivity is wrong.
                    throw new ApplicationException("FatigueModelVerifierStatic.ComputeTheContinuityPointNode -- No legal continuity point nodes found for hot spot node: " + hotSpotNode.ToString(CultureInfo.InvariantCulture));
                }
                else if (temporaryNodes.Count == 1)
                {
                    // With one candidate no choice is needed, but the dimension is still recorded.
                    // This call can throw if the edge is degenerate or orthogonal to the weld
                    // normal.
                    AddNodeToDimensions(dimensions, hotSpotNode, temporaryNodes[0], weldNormalLineDirection,
                        sortedListOfGcoord);
                    return temporaryNodes[0];
                }

                (int key, Dictionary<int, Point> _) = SelectNextLevelNode(dimensions, temporaryNodes, hotSpotNode, weldNormalLineDirection, sortedListOfGcoord);
                // With several candidates, the one best aligned with the weld normal wins and is
                // added to dimensions inside SelectNextLevelNode. The position list it returns is
                // discarded here.
                return key;
            }
            return 0;
        }

        /// <summary>
        /// A multi functional method for grabbing the elements into the hot spot patch and further preparation for the Fatigue Extrapolate Manager.
        /// The output from this function is two dictionaries that are collected into a ValueTuple.
        ///
        /// 1. The list of element levels for the hot spot patch. In the case where there are two fans of elements, each node to the left of the hot spot is marked as the
        /// the first level of elements and the next layer of neighbour nodes as the second level of element. Next is the same but for the node to the right of the hot spot node. In the one-x-one-and-a-half patch type, the third layer will be computed. See the documentation of the Capacity Model for the denominations.
        ///
        /// 2. A list of the nodes that lies along the lines that makes up the patch area of the hot spot. Also for each node in the hot spot patch there is a value that is the shortest distance from the node to the hot spot node in a projection on the plane divided into to regions by the plane normal to the weld line and containing the hot spot node. The distance is to an edge in the graph that represents the finite element model mesh.
        /// The distance is used to compute the minimum distance from hot spot node to some line in the hot spot patch.
        ///
        /// In this function, besides collecting the elements and their levels, and element node connectivity, an element marker list is also created internally. In this list all added elements to the hot spot patch is marked.
        /// </summary>
        /// <param name="sesamFatigueHotSpotPatchType">The hot spot patch type.</param>
        /// <param name="dimensions">The dimensions for the hot spot patch. The nodes listed is all the nodes in the first layle to the left of the hot spot node.</param>
        /// <param name="hotSpotNode">The hot spot node.</param>
        /// <param name="continuityPoint">The continuity point node - the midpoint to the puddle.</param>
        /// <param name="startNodes">The two or three start node according to the first two/three node in the patch.</param>
        /// <param name="elementNodeConnectivity">The element to node connectivity list.</param>
        /// <param name="nodeElementConnectivity">The node to element connectivity list.</param>
        /// <param name="weldNormalLineDirection">The direction of the normal to the weld line. This is used to determine the distance from a layer two node and the hot spot node in the patch by ComputeTheShortestNormalLineDistance in the Verification Manager</param>
        /// <param name="sortedListOfGcoord">A sorted list of node number and coordinates for the finite element model.</param>
        /// <param name="nodeMarker">The node marker matrix.</param>
        /// <returns>A ValueTuple joining two dictionaries: 1. A list of the points in the hot spot patch for each level. 2. The list of element levels for the hot spot patch.</returns>
        public static (SortedDictionary<int, Dictionary<int, Point>> nodeAndPointList,
            SortedDictionary<int, List<int>> elementLevels) ComputeTheElementLevels(
            CoreDefinitions.SesamFatigueHotSpotPatchType sesamFatigueHotSpotPatchType,
            List<FatigueExtrapolateDimension> dimensions,
            int hotSpotNode, int continuityPoint, List<int> startNodes, Adjacency elementNodeConnectivity, Adjacency nodeElementConnectivity,
            Point weldNormalLineDirection, SortedDictionary<int, Gcoord> sortedListOfGcoord,
            SortedDictionary<int, Colours> nodeMarker)
        {
            // A fresh all-White element marker is made on each call. nodeMarker is passed through
            // and changed in place by GrabElements, so the caller's marker is modified.
            SortedDictionary<int, Colours> elementMarker = new SortedDictionary<int, Colours>(elementNodeConnectivity.ToDictionary(element => element.Key, element => Colours.White));

            return GrabElements(sesamFatigueHotSpotPatchType, dimensions, hotSpotNode, continuityPoint, startNodes,
                    elementNodeConnectivity, nodeElementConnectivity,
                    weldNormalLineDirection, sortedListOfGcoord, elementMarker, nodeMarker);
        }

        /// <summary>
        /// Get the element edges from the dimensions list. 
        /// Each edge goes from the node of one dimension to the node of the next dimension.
        /// </summary>
        /// <param name="fatigueExtrapolateDimensions">The fatigue extrapolate dimensions.</param>
        /// <returns>A list of node number pairs.</returns>
        public static List<(int node1, int node2)> GetElementEdges(List<FatigueExtrapolateDimension> fatigueExtrapolateDimensions)
        {
            List<(int node1, int node2)> edges = new List<(int node1, int node2)>();

            // N dimensions give N-1 edges. An empty or single-entry list gives no edges, and with
            // an empty list the bound is -1, so the loop body never runs.
            for (int i = 0; i < fatigueExtrapolateDimensions.Count - 1; i++)
            {
                var node1 = fatigueExtrapolateDimensions[i].NodeNumber;
                var node2 = fatigueExtrapolateDimensions[i + 1].NodeNumber;
                edges.Add((node1, node2));
            }
            return edges;
        }

        /// <summary>
        /// This method updates element levels with correct element lines - the edge in the element that is in the hot spot patch.
        /// </summary>
        /// <param name="elementTypes">The element types dictionary - used to fetch element topology.</param>
        /// <param name="elementLevels">The element levels dictionary.</param>
        /// <param name="elementNodeConnectivity">The element node connectivity dictionary.</param>
        /// <param name="elementEdges">The element edges dictionary.</param>
        /// <returns>An updated element levels dictionary.</returns>
        public static SortedDictionary<int, List<ElementLevelEntry>> GetUpdatedElementLevels(SortedDictionary<int, CoreDefinitions.SesamFiniteElementType> elementTypes, 
            SortedDictionary<int, List<int>> elementLevels, Adjacency elementNodeConnectivity,
            List<(int node1, int node2)> elementEdges)
        {
            SortedDictionary<int, List<ElementLevelEntry>> updatedElementLevels = new SortedDictionary<int, List<ElementLevelEntry>>();
            int i = 0;
            // elementLevels are walked in key order, and level i is paired with elementEdges[i].
            // This needs at least as many edges as levels, or the index throws
            // ArgumentOutOfRangeException.
            foreach (var pair in elementLevels)
            {
                List<ElementLevelEntry> elementList = new List<ElementLevelEntry>();
                (int startNode, int endNode) = elementEdges[i];
                foreach (var element in pair.Value)
                {
                    // The return value of TryGetValue is ignored, so an element missing from the
                    // connectivity leaves vertex null and the next line throws
                    // NullReferenceException.
                    elementNodeConnectivity.TryGetValue(element, out Vertex? vertex);
                    (int nodeIndex1, int nodeIndex2) = Gelmnt1.GetNodeIndexPair(startNode, endNode, vertex.Neighbours);
                    var lineType = Gelmnt1.GetElementLine(elementTypes[element], nodeIndex1, nodeIndex2);
                    elementList.Add(new ElementLevelEntry(element, lineType));
                }
                updatedElementLevels.Add(pair.Key, elementList);
                i++;
            }
            return updatedElementLevels;
        }

        /// <summary>
        /// Add the node to the dimension list by computing the distance from the node to the previous node, and return the directed distance. 
        /// Check if hot spot patch is degenerated, and the projection of the new dimension into the normal to the weld is too small compared to the weld normal line dimension.
        /// If the hot spot patch is degenerated a ApplicationException is thrown. Or, if the dimension is nonzero but is very small. 
        /// This is safe-guarding agains too dense FEMs. The weld length will then be very short. 
        /// </summary>
        /// <param name="dimensions">The dimension list.</param>
        /// <param name="thisLevelBestNode">The level node that is the hot spot node when calling this method.</param>
        /// <param name="weldNormalLineDirection">The weld normal line direction.</param>
        /// <param name="nextLevelBestNode">The new node to be added to the dimensions list.</param>
        /// <param name="sortedListOfGcoord">The sorted list of node to coordinate mapping.</param>
        private static void AddNodeToDimensions(List<FatigueExtrapolateDimension> dimensions, int thisLevelBestNode, int nextLevelBestNode, Point weldNormalLineDirection, SortedDictionary<int, Gcoord> sortedListOfGcoord)
        {
            if (sortedListOfGcoord.TryGetValue(thisLevelBestNode, out var thisLevelCoord) &&
                sortedListOfGcoord.TryGetValue(nextLevelBestNode, out var nextLevelCoord))
            {
                // The vector runs from the current node to the new one. Only its length and its
                // alignment with the weld normal are kept, not its sign.
                Point nodeLineVector = new Point(nextLevelCoord.Xcoord - thisLevelCoord.Xcoord, nextLevelCoord.Ycoord - thisLevelCoord.Ycoord, nextLevelCoord.Zcoord - thisLevelCoord.Zcoord);

                double normalNodeLineVector = PointAlgorithms.Length(nodeLineVector);

                if (normalNodeLineVector < DimensionTolerance)
                {
                    throw new ApplicationException("FatigueModelVerifierStatic.AddNodeToDimensions -- Degenerated hot spot patch. Vector between hot spot node and continuity point is close to zero: " + normalNodeLineVector.ToString(CultureInfo.InvariantCulture));
                }

                // The absolute value makes the stored dimension non-negative whichever side of the
                // weld the node lies on, so dimensions hold distances, not signed offsets.
                double dotProduct = Math.Abs(PointAlgorithms.DotProduct(PointAlgorithms.Normalize(nodeLineVector), weldNormalLineDirection));

                // This is the length of the segment projected on the weld normal. For example, a
                // 10 mm edge at |cos| 0.8 gives 8 mm.
                double projectionIntoNormalLineOfWeld = normalNodeLineVector * dotProduct;

                // Dividing by the length gives back |cos|, so this rejects edges within about 1e-6
                // of perpendicular to the weld normal, whatever their length.
                if ((Math.Abs(projectionIntoNormalLineOfWeld) / normalNodeLineVector) <= DimensionTolerance)
                {
                    throw new ApplicationException("FatigueModelVerifierStatic.AddNodeToDimensions -- Weld normal line is orthogonal to the hot spot patch and/or not orthogonal to the weld, i.e. first dimension in the hot spot patch is of length: " + (Math.Abs(projectionIntoNormalLineOfWeld) / normalNodeLineVector).ToString(CultureInfo.InvariantCulture));
                }

                // The dimension stores the projected step from the previous node, not the distance
                // from the hot spot.
                dimensions.Add(new FatigueExtrapolateDimension(nextLevelBestNode, projectionIntoNormalLineOfWeld));
            }
            else
            {
                throw new ApplicationException("FatigueModelVerifierStatic.AddNodeToDimensions -- Coordinates not found for the node:" + thisLevelBestNode.ToString(CultureInfo.InvariantCulture) + ", and/or node: " + nextLevelBestNode.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// This method is the actual method for the creation of the element set.
        /// </summary>
        private static (SortedDictionary<int, Dictionary<int, Point>> hotSpotPatch, 
            SortedDictionary<int, List<int>> elementLevels) GrabElements(CoreDefinitions.SesamFatigueHotSpotPatchType sesamFatigueHotSpotPatchType,
            List<FatigueExtrapolateDimension> dimensions, int hotSpotNode, int continuityPoint,
            List<int> startNodes, Adjacency elementNodeConnectivity, Adjacency nodeElementConnectivity, Point weldNormalLineDirection,
            SortedDictionary<int, Gcoord> sortedListOfGcoord, SortedDictionary<int, Colours> elementMarker, SortedDictionary<int, Colours> nodeMarker)
        {
            // Start nodes turn Gray here, so the first-level scan never records them again as
            // level-1 nodes. Level 0 therefore holds exactly the start nodes.
            var firstLayerList = new Dictionary<int, Point>();
            foreach (int node in startNodes)
            {
                nodeMarker[node] = Colours.Grey;
                AddNodeAndCoordinates(node, firstLayerList, sortedListOfGcoord);
            }

            // Levels are numbered as follows. Level 0 is the start nodes, element level 0 with
            // point level 1 comes from the first layer, and each later layer adds element level n
            // with point level n+1.
            int level = 0;
            SortedDictionary<int, Dictionary<int, Point>> nodeAndPointList = 
                new SortedDictionary<int, Dictionary<int, Point>>(){{level, firstLayerList}};

            SortedDictionary<int, List<int>> elementLevels = new SortedDictionary<int, List<int>>();

            (List<int> levelElements, Dictionary<int, Point> pointList) = CreateTheFirstLevel(hotSpotNode,
                continuityPoint,
                startNodes, elementNodeConnectivity, nodeElementConnectivity,
                sortedListOfGcoord, elementMarker, nodeMarker);

            elementLevels.Add(level, levelElements);
            nodeAndPointList.Add(++level, pointList);

            // The second layer grows from the continuity point. When the caller got 0 from
            // ComputeTheContinuityPointNode, this lookup normally fails and throws, unless a node
            // 0 exists.
            if (nodeElementConnectivity.TryGetValue(continuityPoint, out var nextLevelVertex))
            {
                (var currentLevelElements, var nextLevelNodeCandidates)
                    = CreateTheNextLevel(nextLevelVertex, elementNodeConnectivity, elementMarker, nodeMarker);
                // The element level uses the current value of level, which is 1 here, before the
                // increment on the point list.
                elementLevels.Add(level, currentLevelElements);

                (_, var nodeWithCoordinateList) = SelectNextLevelNode(dimensions, nextLevelNodeCandidates,
                    continuityPoint, weldNormalLineDirection, sortedListOfGcoord);

                nodeAndPointList.Add(++level, nodeWithCoordinateList);
            }
            else
            {
                throw new ApplicationException("FatigueModelVerifierStatic.GrabElements -- 2. level element list does not exist for the continuity node = "
                                               + continuityPoint.ToString(CultureInfo.InvariantCulture));
            }
            if (sesamFatigueHotSpotPatchType == CoreDefinitions.SesamFatigueHotSpotPatchType.Two_x_One_Type ||
                sesamFatigueHotSpotPatchType == CoreDefinitions.SesamFatigueHotSpotPatchType.One_x_Two_And_A_Half_Type)
            {
                // The third layer grows from the node just added by SelectNextLevelNode, so this
                // must run after the second-layer selection has appended to dimensions.
                int lastNode = dimensions.Last().NodeNumber;
                if (nodeElementConnectivity.TryGetValue(lastNode, out var thisLevelNodes))
                {
                    var (elementNumberOfThisLevel, nodesOfNextLevel)
                        = CreateTheNextLevel(thisLevelNodes, elementNodeConnectivity, elementMarker, nodeMarker);
                    elementLevels.Add(level, elementNumberOfThisLevel);

                    (_, var nodesWithPosition) = SelectNextLevelNode(dimensions, nodesOfNextLevel, lastNode,
                        weldNormalLineDirection, sortedListOfGcoord);

                    nodeAndPointList.Add(++level, nodesWithPosition);
                }
                else
                {
                    throw new ApplicationException("FatigueModelVerifierStatic.GrabElements -- 3. level element list does not exist for the continuity node = "
                                                   + lastNode.ToString(CultureInfo.InvariantCulture));
                }
            }
            return (nodeAndPointList, elementLevels);
        }

        /// <summary>
        /// This method creates the first level.
        /// </summary>
        private static (List<int> elementList, Dictionary<int,Point> nodeWithPositionList) CreateTheFirstLevel(int hotSpotNode, int continuityPoint, List<int> startNodes,
            Adjacency elementNodeConnectivity, Adjacency nodeElementConnectivity,
            SortedDictionary<int, Gcoord> sortedListOfGcoord, 
            SortedDictionary<int, Colours> elementMarker,
            SortedDictionary<int, Colours> nodeMarker)
        {
            // The first layer is limited to elements that touch either the hot spot or the
            // continuity point. Other elements at the start nodes are still marked Black below, so
            // later layers skip them.
            if (!nodeElementConnectivity.TryGetValue(continuityPoint, out var neighboursOfContinuityPoint) || 
                !nodeElementConnectivity.TryGetValue(hotSpotNode, out var neighboursOfHotSpot))
            {
                throw new ApplicationException("FatigueModelVerifierStatic.CreateTheFirstLevel - corrupt data structure");
            }

            SortedSet<int> elemenentalNeighboursOfContinuityPoint = new();
            foreach (var neighbourElement in neighboursOfContinuityPoint.Neighbours)
            {
                elemenentalNeighboursOfContinuityPoint.Add(neighbourElement);
            }

            SortedSet<int> elemenentalNeighboursOfHotSpot = new();
            foreach (var neighbourElement in neighboursOfHotSpot.Neighbours)
            {
                elemenentalNeighboursOfHotSpot.Add(neighbourElement);
            }

            Dictionary<int, Point> nodeWithPositionList = new Dictionary<int, Point>();
            List<int> elementList = new List<int>();

            foreach (var node in startNodes)
            {
                if (nodeElementConnectivity.TryGetValue(node, out var neighbourElements))
                {
                    foreach (int element in neighbourElements.Neighbours)
                    {
                        // Each element is handled once, because the first visit marks it Black
                        // whether or not it joins the level.
                        if (elementMarker[element] == Colours.White)
                        {
                            if (elemenentalNeighboursOfContinuityPoint.Contains(element) ||
                                elemenentalNeighboursOfHotSpot.Contains(element))
                            {
                                elementList.Add(element);
                                if (elementNodeConnectivity.TryGetValue(element, out var neighbourNodes))
                                {
                                    foreach (var neighbourNode in neighbourNodes.Neighbours)
                                    {
                                        // Gray marks nodes already recorded in any earlier or
                                        // current level. This keeps AddNodeAndCoordinates from
                                        // adding a key twice, which Dictionary.Add would reject.
                                        if (nodeMarker[neighbourNode] != Colours.Grey)
                                        {
                                            nodeMarker[neighbourNode] = Colours.Grey;
                                            AddNodeAndCoordinates(neighbourNode, nodeWithPositionList, sortedListOfGcoord);
                                        }
                                    }
                                }
                            }
                            elementMarker[element] = Colours.Black;
                        }
                    }
                }
            }
            return (elementList, nodeWithPositionList);
        }

        /// <summary>
        /// This method creates the next level.
        /// </summary>
        private static (List<int>, List<int>) CreateTheNextLevel(Vertex continuityPoint, Adjacency elementNodeConnectivity, 
            SortedDictionary<int, Colours> elementMarker,
            SortedDictionary<int, Colours> nodeMarker)
        {
            List<int> elementList = new List<int>();
            List<int> nextLevelNodeCandidates = new List<int>();

            // The parameter name aside, this is the element list of whatever node the layer grows
            // from, either the continuity point or the last dimension node.
            foreach (int element in continuityPoint.Neighbours)
            {
                if (elementMarker[element] == Colours.White)
                {
                    elementList.Add(element);
                    elementMarker[element] = Colours.Black;
                    if (elementNodeConnectivity.TryGetValue(element, out var neighbourNodes))
                    {
                        foreach (var neighbourNode in neighbourNodes.Neighbours)
                        {
                            // Only nodes not yet in the patch become candidates, so each node
                            // appears in one level only.
                            if (nodeMarker[neighbourNode] != Colours.Grey)
                            {
                                nextLevelNodeCandidates.Add(neighbourNode);
                                nodeMarker[neighbourNode] = Colours.Grey;
                            }
                        }
                    }
                    else
                        throw new ApplicationException("FatigueModelVerifierStatic.GrabElements -- Next level node list does not exist for element = " + element.ToString(CultureInfo.InvariantCulture));
                }
            }
            return (elementList, nextLevelNodeCandidates);
        }

        /// <summary>
        /// This method chooses the neighbour node, among two or three neighbour node candidates, that has the greatest direction cosine with respect to the normal of the weld.
        /// </summary>
        private static (int, Dictionary<int, Point>) SelectNextLevelNode(List<FatigueExtrapolateDimension> dimensions, List<int> nextLevelNodeCandidates,
            int thisLevelBestNode, Point weldNormalLineDirection, SortedDictionary<int, Gcoord> sortedListOfGcoord)
        {
            Dictionary<int, Point> nodeWithPositionList = new Dictionary<int, Point>();
            // If every candidate is exactly perpendicular to the normal, or the list is empty,
            // nextLevelBestNode stays 0. The AddNodeToDimensions call then fails to find
            // coordinates for node 0, unless a node 0 exists.
            int nextLevelBestNode = 0;
            if (sortedListOfGcoord.TryGetValue(thisLevelBestNode, out var thisCandidateCoordinate))
            {
                double greatHandlingDimensionOnWeldNormal = 0;
                foreach (var nodeNumber in nextLevelNodeCandidates)
                {
                    if (sortedListOfGcoord.TryGetValue(nodeNumber, out var nextCandidateCoordinate))
                    {
                        var directionVector =
                            PointAlgorithms.Normalize(new Point(
                                nextCandidateCoordinate.Xcoord - thisCandidateCoordinate.Xcoord,
                                nextCandidateCoordinate.Ycoord - thisCandidateCoordinate.Ycoord,
                                nextCandidateCoordinate.Zcoord - thisCandidateCoordinate.Zcoord));
                        double projectionOntoNormalLine =
                            Math.Abs(PointAlgorithms.DotProduct(directionVector, weldNormalLineDirection));
                        // The comparison is strict, so on a tie the first candidate in list order
                        // is kept.
                        if (projectionOntoNormalLine > greatHandlingDimensionOnWeldNormal)
                        {
                            nextLevelBestNode = nodeNumber;
                            greatHandlingDimensionOnWeldNormal = projectionOntoNormalLine;
                        }
                        // Every candidate's position is returned, not only the best one, so the
                        // whole layer is kept for extrapolation.
                        nodeWithPositionList.Add(nodeNumber, new Point(nextCandidateCoordinate.Nodeno,
                            nextCandidateCoordinate.Xcoord,
                            nextCandidateCoordinate.Ycoord,
                            nextCandidateCoordinate.Zcoord));
                    }
                    else
                    {
                        throw new ApplicationException("FatigueModelVerifierStatic.SelectNextLevelNode -- Coordinates not found for the next level node candidate: " + nodeNumber.ToString(CultureInfo.InvariantCulture));
                    }
                }
                // This appends the chosen node's projected step to dimensions, so the dimensions
                // list grows by one for each level selected.
                AddNodeToDimensions(dimensions, thisLevelBestNode, nextLevelBestNode, weldNormalLineDirection, sortedListOfGcoord);
            }
            else
            {
                throw new ApplicationException("FatigueModelVerifierStatic.SelectNextLevelNode -- Coordinates not found for this level best node: " + thisLevelBestNode.ToString(CultureInfo.InvariantCulture));
            }
            return (nextLevelBestNode, nodeWithPositionList);
        }

        /// <summary>
        /// Add the corresponding coordinate for the node to the levelNodeList. 
        /// This level node list is a part of the hotSpotPatch which is one of the return values from FatigueModelVerifierStatic.ComputeTheElementLevels.
        /// </summary>
        /// <param name="node">The node to add along with its coordinates.</param>
        /// <param name="levelNodeList">The level node list to add to - this is a part of the hotSpotPatch.</param>
        /// <param name="sortedListOfGcoord">The sorted list of gloabl coordinates.</param>
        private static void AddNodeAndCoordinates(int node, Dictionary<int, Point> levelNodeList, SortedDictionary<int, Gcoord> sortedListOfGcoord)
        {
            if (sortedListOfGcoord.TryGetValue(node, out var coord))
            {
                // Dictionary.Add throws on a duplicate node, so callers must filter with
                // nodeMarker first.
                levelNodeList.Add(node, new Point(node, coord.Xcoord, coord.Ycoord, coord.Zcoord));
            }
            else
            {
                throw new ApplicationException("FatigueModelVerifierStatic.AddNodeAndCoordinates -- Coordinates not found for node " + node.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
