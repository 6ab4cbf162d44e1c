/*
 * Builds and checks the geometry of a fatigue hot spot patch from finite element data. The
 * constructor does all of the work: it validates any start nodes the caller supplied, then calls
 * BuildElementLevels. That method turns the element connectivity into a node graph, finds the
 * outer boundary and the start nodes, marks nodes and runs a breadth first search into levels,
 * then refines those levels by geometry into NodeLevels and ElementLevels. Last, it fits a curve
 * along the weld normal line through the patch nodes and writes the frame, the curve and segment
 * arc lengths into the shared FatigueExtrapolateData. Each check along the way appends a keyed
 * entry to Diagnostics, where a failed check records a negative value.
 */
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.Sif.Graph;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.Graph;
using System.Globalization;
using DataClasses = MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;
/// <summary>
/// FatigueModelVerifier
/// </summary>
public class FatigueModelVerifier : IFatigueModelVerifier
{
    /// <summary>
    /// FatigueModelVerifier.Constructor()
    /// </summary>
    /// <param name="hotSpotType"></param>
    /// <param name="sesamFatigueHotSpotEffectiveStressRpc203MethodS4341"></param>
    /// <param name="hotSpotNodeNumber"></param>
    /// <param name="directionWeldNormalLine"></param>
    /// <param name="directionWeldLine"></param>
    /// <param name="fatigueCheckPointHotSpotFiniteElementData"></param>
    /// <param name="fatigueCheckPointHotSpotGeometryOptions"></param>
    /// <param name="startNodes"></param>
    /// <exception cref="Exception"></exception>
    /// <exception cref="ApplicationException"></exception>
    public FatigueModelVerifier(SesamFatigueHotSpotType hotSpotType,
                                SesamFatigueHotSpotEffectiveStressMethodS4341 sesamFatigueHotSpotEffectiveStressRpc203MethodS4341,
                                int hotSpotNodeNumber,
                                double[] directionWeldNormalLine,
                                double[] directionWeldLine,
                                IFatigueCheckPointHotSpotFiniteElementData fatigueCheckPointHotSpotFiniteElementData,
                                IFatigueCheckPointHotSpotGeometryOptions fatigueCheckPointHotSpotGeometryOptions,
                                List<int> startNodes)
    {
        // Stored first because BuildElementLevels and its helpers read the patch type and
        // interpolation type from this field, not from a parameter.
        this._fatigueCheckPointHotSpotGeometryOptions = fatigueCheckPointHotSpotGeometryOptions;
        // The extrapolation data exists before any validation runs. BuildElementLevels later fills
        // its Dimensions, weld normal line frame, fitted curve and arc-length computer.
        this.FatigueExtrapolateData = FatigueExtrapolateDataFactory.Create(
                                                hotSpotType,
                                                sesamFatigueHotSpotEffectiveStressRpc203MethodS4341,
                                                fatigueCheckPointHotSpotGeometryOptions);
        // A null set throws, but an empty set is legal and means the start nodes are computed from
        // the mesh boundary later.
        if (startNodes == null)
        {
            throw new Exception("FatigueModelVerifier.FatigueModelVerifier -- The start node set is null. Cannot happen.");
        }
        // A nonempty input switches off the start-node computation in BuildElementLevels, and the
        // given list is then used as it stands once the checks below pass.
        this._isStartNodeSetInput = startNodes.Count > 0;
        if (this._isStartNodeSetInput)
        {
            // Size rule for a supplied set: three nodes for the 2x2 and 2x3 patches, two for 1x2
            // and 1x3. Other patch types pass through this block and are rejected later by
            // CheckHotSpotPatchType.
            if (fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._2_x_2_ ||
                fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._2_x_3_)
            {
                if (startNodes.Count != 3)
                {
                    throw new Exception("FatigueModelVerifier.FatigueModelVerifier -- The start node set is not of size 3 for 2 x 2 or 2 x 3 hot spot patch.");
                }
            }
            else if (fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._1_x_2_ ||
                        fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._1_x_3_)
            {
                if (startNodes.Count != 2)
                {
                    throw new Exception("FatigueModelVerifier.FatigueModelVerifier -- The start node set is not of size 2 for 1 x 2 or 1 x 3 hot spot patch.");
                }
            }
            // Check if the input node is indeed connected to the hot spot patch
            int numberOfNodes = 0;
            // Counts each listed node that has no entry in the patch coordinate table, once per
            // occurrence. Example: start nodes {5, 9, 40} with only 5 and 9 in the table give a
            // count of 1 and the exception below.
            foreach (int node in startNodes)
            {
                if (!fatigueCheckPointHotSpotFiniteElementData.SortedListOfCoordinates.ContainsKey(node))
                {
                    numberOfNodes++;
                }
            }
            if (numberOfNodes > 0)
            {
                throw new Exception("FatigueModelVerifier.FatigueModelVerifier -- The start node set contains "
                                        + numberOfNodes.ToString(CultureInfo.InvariantCulture)
                                        + " nodes that are not connected to the hot spot patch. "
                                        + Environment.NewLine
                                        + " Currently, this is illegal. Please, check the hot spot capacity model.");
            }
            // Only a supplied, validated set is assigned here; otherwise StartNodes stays null
            // until BuildElementLevels computes it.
            this.StartNodes = startNodes;
        }
        // Graph, levels, diagnostics and geometry are all built here, so every public property is
        // filled once the constructor returns without an exception.
        this.BuildElementLevels(hotSpotNodeNumber,
                                directionWeldNormalLine,
                                directionWeldLine,
                                fatigueCheckPointHotSpotFiniteElementData.ListOfElementTypes,
                                fatigueCheckPointHotSpotFiniteElementData.ListOfElements,
                                fatigueCheckPointHotSpotFiniteElementData.SortedListOfCoordinates);
    }

    /// <summary>
    /// True when the caller supplied a nonempty start node set; BuildElementLevels reads it to
    /// decide whether to compute one.
    /// </summary>
    readonly bool _isStartNodeSetInput;
    /// <summary>
    /// Holds the patch type that selects the start-node size rule, the node marker seeding and the
    /// curve order in the methods below.
    /// </summary>
    readonly IFatigueCheckPointHotSpotGeometryOptions _fatigueCheckPointHotSpotGeometryOptions;

    /// <summary>
    /// FatigueModelVerifier.Diagnostics
    /// </summary>
    public List<(string, int)> Diagnostics { get; private set; }

    /// <summary>
    /// FatigueModelVerifier.ElementLevels
    /// </summary>
    public SortedDictionary<int, List<ElementLevelEntry>> ElementLevels { get; private set; }

    /// <summary>
    /// FatigueModelVerifier.NodeLevels
    /// </summary>
    public SortedDictionary<int, Dictionary<int, Point>> NodeLevels { get; private set; }

    /// <summary>
    /// FatigueModelVerifier.FatigueExtrapolateData
    /// </summary>
    public IFatigueExtrapolateData FatigueExtrapolateData { get; }

    /// <summary>
    /// Receives the levels produced by the breadth first search; ElementLevels is built from the
    /// refined levels returned by ComputeTheElementLevels, not from this field.
    /// </summary>
    SortedDictionary<int, List<int>>? _breadthFirstLevels;

    /// <summary>
    /// FatigueModelVerifier.StartNodes
    /// </summary>
    public List<int>? StartNodes { get; private set; }

    /// <summary>
    /// FatigueModelVerifier.ElementNodeConnectivity
    /// </summary>
    public Adjacency? ElementNodeConnectivity { get; private set; }

    /// <summary>
    /// The steps run in a fixed order because each consumes what earlier ones set: StartNodes must
    /// exist before the diagnostic and the node marker, and Dimensions before the continuity point
    /// and the element edges. Diagnostics is recreated on each call, so its entries appear in the
    /// order the steps run.
    /// </summary>
    void BuildElementLevels(int hotSpotNode,
                            double[] directionWeldNormalLine,
                            double[] directionWeldLine,
                            SortedDictionary<int, SesamFiniteElementType> elementTypes,
                            List<DataClasses.Gelmnt1> listOfGelmnt1,
                            SortedDictionary<int, DataClasses.Gcoord> sortedListOfGcoord)
    {
        // Rejects unsupported patch types before any graph work, so later branches only see 1x2,
        // 1x3, 2x2 or 2x3.
        this.CheckHotSpotPatchType();

        // Both directions become unit vectors so the dot products in the curve methods give
        // projected distances. A direction that is not 3D or has zero length throws here.
        var normalizedDirectionWeldNormalLine = NormalizeDirection(directionWeldNormalLine);
        var normalizedDirectionWeldLine = NormalizeDirection(directionWeldLine);

        // Dimensions starts from the hot spot node, whose coordinates must be in the table or
        // InitializeDimensions throws.
        this.FatigueExtrapolateData.Dimensions = InitializeDimensions(hotSpotNode, sortedListOfGcoord);

        this.Diagnostics = new List<(string, int)>();
        this.ElementNodeConnectivity = SesamCoreElementHelpers.GetElementNodeConnectivityFirstOrder(listOfGelmnt1);

        // The node adjacency is derived from the element node connectivity. Together they are the
        // inputs to the boundary, the marker, the continuity point and the search steps below.
        Adjacency nodeAdjacency = new Adjacency(this.ElementNodeConnectivity, false, false);

        // Construct an adjacency graph from the element node connectivity - this object is used for graph algorithms
        
        AdjacencyStructure adjacencyStructure = new AdjacencyStructure(nodeAdjacency,
                                                                       this.ElementNodeConnectivity, false);

        // Compute the outer boundary

        bool isOuterBoundaryCircular = GraphAlgorithmsSparse.ConstructOuterBoundary(hotSpotNode,
                                                                                    this.ElementNodeConnectivity,
                                                                                    nodeAdjacency,
                                                                                    out LinkedList<ISifIndex>? listOfEdges);

        // Record whether the boundary is closed and how many edges it has

        this.Diagnostics.Add(("circularBoundary", (isOuterBoundaryCircular ? 0 : -1)));
        // Fewer than four boundary edges is recorded as a negative count, so a short boundary
        // shows up as a failed entry. For example, 3 edges gives -3 and 8 edges gives 8.
        this.Diagnostics.Add(("numberOfEdges", (listOfEdges.Count < 4 ? -listOfEdges.Count : listOfEdges.Count)));

        // Compute the start node set if not given in input

        if (!this._isStartNodeSetInput)
        {
            // Computed only when no set was supplied, from the boundary edges, the unit weld
            // directions and the coordinates. The result must still pass CheckStartNodeSet in the
            // next step.
            this.StartNodes = FatigueModelVerifierStatic.ComputeTheStartNodeSet(hotSpotNode,
                                                                                listOfEdges,
                                                                                this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType,
                                                                                normalizedDirectionWeldNormalLine,
                                                                                normalizedDirectionWeldLine,
                                                                                sortedListOfGcoord);
        }
        // Must follow the assignment above, because it indexes StartNodes and then enforces its
        // size.
        this.StartNodeSetDiagnostic(hotSpotNode);

        // Initialize the node marker

        SortedDictionary<int, GraphAlgorithmsSparse.Colours> nodeMarker = this.InitializeNodeMarker(nodeAdjacency,
                                                                                                        listOfEdges,
                                                                                                        this.StartNodes);

        // Compute the continuity point density line through the hole patch and the point density in the
        // hot spot line, and the node marker
        // Assumptions:
        // - Node ids in the element connectivity has index order = node index order
        // - Sorting ids from small to large (or from large to small) correspond to a containing order

        int continuityPointNode = FatigueModelVerifierStatic.ComputeTheContinuityPointNode(this.FatigueExtrapolateData.Dimensions,
                                                                                           hotSpotNode,
                                                                                           normalizedDirectionWeldNormalLine,
                                                                                           sortedListOfGcoord,
                                                                                           nodeMarker,
                                                                                           adjacencyStructure,
                                                                                           this.ElementNodeConnectivity,
                                                                                           nodeAdjacency);
        // A positive node number is recorded as the continuity point itself; any zero or negative
        // result is recorded as -3.
        this.Diagnostics.Add(("continuityPoints", continuityPointNode > 0 ? continuityPointNode : -3));

        // Use the breadth first search to build a Detailed Fatigue Hot Spot Stress (DFHSS) data structure

        bool isConnectedGraph = GraphAlgorithmsSparse.BreadthFirstSearch(this.StartNodes,
                                                                         this.ElementNodeConnectivity,
                                                                         nodeAdjacency,
                                                                         nodeMarker,
                                                                         out this._breadthFirstLevels);

        // Records 0 when the search from the start nodes reports a connected graph and -4
        // otherwise; construction continues in both cases.
        this.Diagnostics.Add(("connectedComponent", (isConnectedGraph ? 0 : -4)));

        // Use geometry to refine the data structure

        (SortedDictionary<int, Dictionary<int, Point>> nodeLevels, SortedDictionary<int, List<int>> refinedBreadthFirstLevels)
            = FatigueModelVerifierStatic.ComputeTheElementLevels(this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType,
                                                                 this.FatigueExtrapolateData.Dimensions,
                                                                 hotSpotNode,
                                                                 continuityPointNode,
                                                                 this.StartNodes,
                                                                 this.ElementNodeConnectivity,
                                                                 nodeAdjacency,
                                                                 normalizedDirectionWeldNormalLine,
                                                                 sortedListOfGcoord,
                                                                 nodeMarker);

        // NodeLevels comes straight from the geometric refinement, keyed by level number.
        this.NodeLevels = nodeLevels;

        // Build the return structure

        List<(int dimension0NodeNumber, int dimension1NodeNumber)> validElementEdges = FatigueModelVerifierStatic.GetElementEdges(this.FatigueExtrapolateData.Dimensions);

        // Must be set before HotSpotGeometry, because the third-order path reads the level count
        // and throws unless it is exactly 3.
        this.ElementLevels = FatigueModelVerifierStatic.GetUpdatedElementLevels(elementTypes,
                                                                                refinedBreadthFirstLevels,
                                                                                this.ElementNodeConnectivity,
                                                                                validElementEdges);

        // Compute the hot spot geometry

        this.HotSpotGeometry(normalizedDirectionWeldNormalLine,
                             normalizedDirectionWeldLine,
                             sortedListOfGcoord);
    }


    void CheckHotSpotPatchType()
    {
        // Only these four patch types are handled in this class. Any other value throws
        // FatigueModelVerifierException naming the type, with BuildElementLevels, its only caller,
        // in the message.
        SesamFatigueHotSpotPatchType sesamFatigueHotSpotPatchType = this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType;
        if (sesamFatigueHotSpotPatchType != SesamFatigueHotSpotPatchType._1_x_2_ &&
                sesamFatigueHotSpotPatchType != SesamFatigueHotSpotPatchType._1_x_3_ &&
                    sesamFatigueHotSpotPatchType != SesamFatigueHotSpotPatchType._2_x_2_ &&
                        sesamFatigueHotSpotPatchType != SesamFatigueHotSpotPatchType._2_x_3_)
        {
            throw new FatigueModelVerifierException("FatigueModelVerifier.BuildElementLevels -- Patch type is not implemented: "
                                                    + sesamFatigueHotSpotPatchType.ToString());
        }
    }

    void StartNodeSetDiagnostic(int hotSpotNode)
    {
        // Compares the hot spot node with the start node expected to coincide with it: index 0 for
        // one-row patches, index 1 for two-row patches. Example: hot spot 17 with start nodes {12,
        // 17, 22} adds ("consistentStartNode", 17), while {12, 18, 22} adds
        // ("inConsistentStartNode", -18).
        SesamFatigueHotSpotPatchType sesamFatigueHotSpotPatchType = this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType;
        if (sesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._1_x_2_ ||
              sesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._1_x_3_)
        {
            // One-row patches only record a mismatch; a matching first start node adds no entry.
            if (hotSpotNode != this.StartNodes[0])
            {
                this.Diagnostics.Add(("inConsistentStartNode for 1x2 or 1x3", -this.StartNodes[0]));
            }
        }
        else
        {
            this.Diagnostics.Add((hotSpotNode == this.StartNodes[1]) ? ("consistentStartNode", this.StartNodes[1]) : ("inConsistentStartNode", -this.StartNodes[1]));
        }
        // The size check runs for computed and supplied sets alike; supplied sets already met the
        // same rule in the constructor.
        this.CheckStartNodeSet();
    }

    /// <summary>
    /// FatigueModelVerifier.CheckStartNodeSet()
    /// </summary>
    /// <exception cref="FatigueModelVerifierException"></exception>
    void CheckStartNodeSet()
    {
        // Applies the same size rule the constructor uses for supplied sets: two nodes for 1x2 and
        // 1x3, three for 2x2 and 2x3. The message carries the actual count, so a four-node set on
        // a 2x2 patch reports 4.
        string message = "FatigueModelVerifier.BuildElementLevels : Illegal start node set - Number of nodes in the set = "
                            + this.StartNodes.Count.ToString(CultureInfo.InvariantCulture);
        if (this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._1_x_2_ ||
              this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._1_x_3_)
        {
            if (this.StartNodes.Count != 2)
            {
                throw new FatigueModelVerifierException(message);
            }
        }
        if (this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._2_x_2_ ||
              this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._2_x_3_)
        {
            if (this.StartNodes.Count != 3)
            {
                throw new FatigueModelVerifierException(message);
            }
        }
    }

    SortedDictionary<int, GraphAlgorithmsSparse.Colours> InitializeNodeMarker(Adjacency nodeElementConnectivity,
                                                                               LinkedList<ISifIndex> listOfEdges,
                                                                               List<int> startNodes)
    {
        // Two-row patches seed the marker from the outer boundary edges and one-row patches from
        // the start nodes. The first parameter receives the node adjacency built in
        // BuildElementLevels.
        if (this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._2_x_2_ ||
              this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._2_x_3_)
        {
            return FatigueModelVerifierStatic.ComputeNodeMarker(nodeElementConnectivity, listOfEdges);
        }

        return FatigueModelVerifierStatic.ComputeNodeMarker(nodeElementConnectivity, startNodes);
    }

    void HotSpotGeometry(Point weldNormalLineDirection,
                         Point weldLineDirection,
                         SortedDictionary<int, DataClasses.Gcoord> sortedListOfGcoord)
    {
        // Records the number of extrapolation dimensions, negated when below 3. For example, Count
        // 2 gives -2 and Count 3 gives 3.
        this.Diagnostics.Add(("extrapolationDimension", (this.FatigueExtrapolateData.Dimensions.Count < 3 ? -this.FatigueExtrapolateData.Dimensions.Count : this.FatigueExtrapolateData.Dimensions.Count)));
        // The curve order follows the patch type: 1x2 and 2x2 fit a second-order curve, while 1x3
        // and 2x3 fit a third-order one.
        if (this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._1_x_2_ ||
                this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._2_x_2_)
        {
            this.CurvedGeometryOrder2(weldNormalLineDirection, weldLineDirection, sortedListOfGcoord);
        }
        else if (this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._1_x_3_ ||
                     this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._2_x_3_)
        {
            this.ToUseOrder3Geometry(weldNormalLineDirection, weldLineDirection, sortedListOfGcoord);
        }
        else if (this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotInterpolationType == SesamFatigueHotSpotInterpolationType.order_2_ ||
                     this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotInterpolationType == SesamFatigueHotSpotInterpolationType.order_3__2_inDim_extrapolation)
        {
            if (this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType._2_x_2_)
            {
                this.CurvedGeometryOrder2(weldNormalLineDirection, weldLineDirection, sortedListOfGcoord);
            }
            else
            {
                this.ToUseOrder3Geometry(weldNormalLineDirection, weldLineDirection, sortedListOfGcoord);
            }
        }
        else
        {
            throw new ApplicationException("FatigueModelVerifier.HotSpotGeometry - unknown interpolation type - "
                                           + this._fatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotInterpolationType.ToString());
        }
    }

    void ToUseOrder3Geometry(Point weldNormalLineDirection,
                             Point weldLineDirection,
                             SortedDictionary<int, DataClasses.Gcoord> sortedListOfGcoord)
    {
        // Adds a second extrapolationDimension entry, this time with a threshold of 4, so
        // third-order patches carry two entries under the same key. With Dimensions.Count 3 they
        // read 3 and then -3.
        this.Diagnostics.Add(("extrapolationDimension", (this.FatigueExtrapolateData.Dimensions.Count < 4 ? -this.FatigueExtrapolateData.Dimensions.Count : this.FatigueExtrapolateData.Dimensions.Count)));
        // The third-order fit goes ahead only with exactly three element levels; any other count
        // throws and reports that count.
        if (this.ElementLevels!.Count == 3)
        {
            this.CurvedGeometryOrder3(weldNormalLineDirection, weldLineDirection, sortedListOfGcoord);
        }
        else
        {
            throw new ApplicationException("FatigueModelVerifier.CurvedGeometry - This operation requires 3 element levels - number of levels = "
                                           + this.ElementLevels.Count.ToString(CultureInfo.InvariantCulture));
        }
    }

    void CurvedGeometryOrder2(Point weldNormalLineDirection,
                              Point weldLineDirection,
                              SortedDictionary<int, DataClasses.Gcoord> sortedListOfGcoord)
    {
        // The reference node 0 is the start node at index 1, not the hot spot node itself. For
        // two-row patches StartNodeSetDiagnostic records whether the two coincide.
        var node0Coordinates = GetCoordinates1(this.StartNodes![1], sortedListOfGcoord);
        (Point normalizedYDirection, Point normalizedZDirection) = GetNormalizedYDirection(weldNormalLineDirection, weldLineDirection);

        (DataClasses.Gcoord node1Coordinates, DataClasses.Gcoord node2Coordinates)
            = GetCoordinates2(this.FatigueExtrapolateData.Dimensions![1].NodeNumber, this.FatigueExtrapolateData.Dimensions[2].NodeNumber, sortedListOfGcoord); // 1 and 2 => two dimension of the hot spot stress

        // Abscissas accumulate along the weld normal line. If node 1 lies 10 ahead of node 0 and
        // node 2 a further 12 ahead of node 1, the fit points sit at x = 0, 10 and 22. Ordinates
        // accumulate the same way from the y projections of the steps.
        Point normalLine0To1Vector = GetVector(node0Coordinates, node1Coordinates);
        // Projecting onto the unit weld normal gives the abscissa step, and projecting onto Y
        // gives the ordinate step. Movement along Z is left out of the fit.
        double cartesianCoord1 = PointAlgorithms.DotProduct(weldNormalLineDirection, normalLine0To1Vector);
        double cartesianCoordId1 = PointAlgorithms.DotProduct(normalizedYDirection, normalLine0To1Vector);

        Point normalLine1To2Vector = GetVector(node1Coordinates, node2Coordinates);
        double cartesianCoord2 = cartesianCoord1 + PointAlgorithms.DotProduct(weldNormalLineDirection, normalLine1To2Vector);
        double cartesianCoordId2 = cartesianCoordId1 + PointAlgorithms.DotProduct(normalizedYDirection, normalLine1To2Vector);

        // The fit data are three (x, y) pairs starting at the origin, and 2 sets the curve order;
        // the true flag is passed as it stands.
        IFatigueCurveFit curveOnTheWeldNormalLine = FatigueCurveFitFactory.Create(FatigueCurveFitDataFactory.Create(new List<double> { 0, cartesianCoord1, cartesianCoord2 },
                                                                                                                    new List<double> { 0, cartesianCoordId1, cartesianCoordId2 }),
                                                                                  2,
                                                                                  true);

        IFatigueArcLengthComputer forCurveOnTheWeldNormalLine = FatigueArcLengthComputerFactory.Create(curveOnTheWeldNormalLine);
        // Each dimension is the arc length of its own segment, not a distance from node 0.
        // Dimension 1 spans 0 to x1 and dimension 2 spans x1 to x2.
        double arcLengthDimension1 = forCurveOnTheWeldNormalLine.ArcLength(0.0, cartesianCoord1);
        double arcLengthOnNormalLineDimension2 = forCurveOnTheWeldNormalLine.ArcLength(cartesianCoord1, cartesianCoord2);

        // A NaN in either length throws before anything is written to FatigueExtrapolateData.
        if (double.IsNaN(arcLengthDimension1) ||
                double.IsNaN(arcLengthOnNormalLineDimension2))
        {
            throw new ApplicationException("FatigueModelVerifier.CurvedGeometryOrder2 - Illegal floating point operations resulted in NaNs for hot spot patch dimensions 1 and/or 2.");
        }

        // The frame, the curve and the arc-length computer are stored together, so consumers of
        // FatigueExtrapolateData get the curve along with the axes it was fitted in.
        this.FatigueExtrapolateData.WeldNormalLineXDirection = weldNormalLineDirection;
        this.FatigueExtrapolateData.WeldNormalLineYDirection = normalizedYDirection;
        this.FatigueExtrapolateData.WeldNormalLineZDirection = normalizedZDirection;
        this.FatigueExtrapolateData.CurveOnTheWeldNormalLine = curveOnTheWeldNormalLine;
        this.FatigueExtrapolateData.ForCurveOnTheWeldNormalLine = forCurveOnTheWeldNormalLine;
        // Index 0 keeps the hot spot node entry made by InitializeDimensions; only indices 1 and 2
        // receive arc lengths. Dimensions therefore needs at least three entries here.
        this.FatigueExtrapolateData.Dimensions[1].Dimension = arcLengthDimension1;
        this.FatigueExtrapolateData.Dimensions[2].Dimension = arcLengthOnNormalLineDimension2; // 1, 2 => Index for the two dimensions in the hot spot patch
    }

    void CurvedGeometryOrder3(Point weldNormalLineDirection,
                              Point weldLineDirection,
                              SortedDictionary<int, DataClasses.Gcoord> sortedListOfGcoord)
    {
        // Same construction as CurvedGeometryOrder2, extended by one more node: four fit points, a
        // degree-3 curve and three segment arc lengths. Dimensions needs at least four entries.
        var node0Coordinates = GetCoordinates1(this.StartNodes![1], sortedListOfGcoord);
        (Point normalizedYDirection, Point normalizedZDirection) = GetNormalizedYDirection(weldNormalLineDirection, weldLineDirection);

        (DataClasses.Gcoord node1Coordinates, DataClasses.Gcoord node2Coordinates, DataClasses.Gcoord node3Coordinates)
                = GetCoordinates3(this.FatigueExtrapolateData.Dimensions![1].NodeNumber,
                                      this.FatigueExtrapolateData.Dimensions[2].NodeNumber,
                                      this.FatigueExtrapolateData.Dimensions[3].NodeNumber,
                                      sortedListOfGcoord); // 1-3 two dimension of the hot spot stress

        Point normalLine0To1Vector = GetVector(node0Coordinates, node1Coordinates);
        double cartesianCoord1 = PointAlgorithms.DotProduct(weldNormalLineDirection, normalLine0To1Vector);
        double cartesianCoordId1 = PointAlgorithms.DotProduct(normalizedYDirection, normalLine0To1Vector);

        Point vectorNode1To2 = GetVector(node1Coordinates, node2Coordinates);
        double cartesianCoord2 = cartesianCoord1 + PointAlgorithms.DotProduct(weldNormalLineDirection, vectorNode1To2);
        double cartesianCoordId2 = cartesianCoordId1 + PointAlgorithms.DotProduct(normalizedYDirection, vectorNode1To2);

        Point vectorNode2To3 = GetVector(node2Coordinates, node3Coordinates);
        // Abscissas keep accumulating. Steps along X of 8, 8 and 10 give fit points at x = 0, 8,
        // 16 and 26, and the three dimensions are the arc lengths over [0, 8], [8, 16] and [16,
        // 26].
        double cartesianCoord3 = cartesianCoord2 + PointAlgorithms.DotProduct(weldNormalLineDirection, vectorNode2To3);
        double cartesianCoordId3 = cartesianCoordId2 + PointAlgorithms.DotProduct(normalizedYDirection, vectorNode2To3);

        IFatigueCurveFit curveOnTheWeldNormalLine = FatigueCurveFitFactory
                                                        .Create(FatigueCurveFitDataFactory.Create( new List<double>() { 0, cartesianCoord1, cartesianCoord2, cartesianCoord3 },
                                                                                                    new List<double>() { 0, cartesianCoordId1, cartesianCoordId2, cartesianCoordId3 }),
                                                                                                    3,
                                                                                                    true);
        IFatigueArcLengthComputer forCurveOnTheWeldNormalLine = FatigueArcLengthComputerFactory.Create(curveOnTheWeldNormalLine);
        double arcLengthDimension1 = forCurveOnTheWeldNormalLine.ArcLength(0.0, cartesianCoord1);
        double arcLengthDimension2 = forCurveOnTheWeldNormalLine.ArcLength(cartesianCoord1, cartesianCoord2);
        double arcLengthDimension3 = forCurveOnTheWeldNormalLine.ArcLength(cartesianCoord2, cartesianCoord3);

        // A NaN among the three lengths throws before FatigueExtrapolateData is changed.
        if (double.IsNaN(arcLengthDimension1) || double.IsNaN(arcLengthDimension2) || double.IsNaN(arcLengthDimension3))
        {
            throw new ApplicationException("FatigueModelVerifier.CurvedGeometryOrder3 - Illegal floating point operations resulted in NaNs for hot spot patch dimensions 1 and/or 2 and/or 3.");
        }

        this.FatigueExtrapolateData.WeldNormalLineXDirection = weldNormalLineDirection;
        this.FatigueExtrapolateData.WeldNormalLineYDirection = normalizedYDirection;
        this.FatigueExtrapolateData.WeldNormalLineZDirection = normalizedZDirection;
        this.FatigueExtrapolateData.CurveOnTheWeldNormalLine = curveOnTheWeldNormalLine;
        this.FatigueExtrapolateData.ForCurveOnTheWeldNormalLine = forCurveOnTheWeldNormalLine;
        // Dimension 0 is left as InitializeDimensions created it.
        this.FatigueExtrapolateData.Dimensions[1].Dimension = arcLengthDimension1;
        this.FatigueExtrapolateData.Dimensions[2].Dimension = arcLengthDimension2;
        this.FatigueExtrapolateData.Dimensions[3].Dimension = arcLengthDimension3;
    }

    /// <summary>
    /// FatigueModelVerifier.InitializeDimensions()
    /// </summary>
    /// <param name="hotSpotNode"></param>
    /// <param name="sortedListOfGcoord"></param>
    /// <returns></returns>
    /// <exception cref="ApplicationException"></exception>
    public static List<FatigueExtrapolateDimension> InitializeDimensions(int hotSpotNode, SortedDictionary<int, DataClasses.Gcoord> sortedListOfGcoord)
    {
        // The hot spot node's coordinates seed the list through CreateDimensions. A node missing
        // from the coordinate table throws, and the message gives its number.
        if (sortedListOfGcoord.TryGetValue(hotSpotNode, out DataClasses.Gcoord? gcoord))
        {
            return FatigueModelVerifierStatic.CreateDimensions(hotSpotNode, gcoord);   // the dimension zero of the dimensions array is the hot spot node point
        }
        throw new ApplicationException("FatigueModelVerifier.InitializeDimensions -- Coordinates not found for the hot spot node: "
                                        + hotSpotNode.ToString(CultureInfo.InvariantCulture)
                                        + ".");
    }

    /// <summary>
    /// FatigueModelVerifier.GetNormalizedYAndZDirection()
    /// </summary>
    /// <param name="weldNormalLineDirection"></param>
    /// <param name="node1"></param>
    /// <param name="node2"></param>
    /// <returns></returns>
    public static (Point normalizedYDirection, Point normalizedZDirection)
        GetNormalizedYAndZDirection(Point weldNormalLineDirection, DataClasses.Gcoord node1, DataClasses.Gcoord node2)
    {
        // Unlike GetNormalizedYDirection, Y here comes from the unit vector pointing from node2 to
        // node1, crossed with the weld normal line. The frame therefore follows two nodes rather
        // than a weld line direction, and Z again completes it from X and Y.
        Point normalizedYDirection = PointAlgorithms.Normalize(PointAlgorithms.CrossProduct(GetNormalizedVector(node2, node1), weldNormalLineDirection));
        Point normalizedZDirection = PointAlgorithms.Normalize(PointAlgorithms.CrossProduct(weldNormalLineDirection, normalizedYDirection));
        return (normalizedYDirection, normalizedZDirection);
    }


    public static (DataClasses.Gcoord node1Coordinates, DataClasses.Gcoord node2Coordinates)
            GetCoordinates2(int node1, int node2, SortedDictionary<int, DataClasses.Gcoord> sortedListOfGcoord)
    {
        // Both nodes must be in the table. The second lookup runs only when the first succeeds,
        // and a miss throws without saying which node was missing.
        if (sortedListOfGcoord.TryGetValue(node1, out DataClasses.Gcoord? node1Coordinates) && sortedListOfGcoord.TryGetValue(node2, out DataClasses.Gcoord? node2Coordinates))
        {
            return (node1Coordinates, node2Coordinates);
        }
        throw new ApplicationException("FatigueModelVerifier.GetCoordinates2 - Node coordinates are not present in the data structure.");
    }

    /// <summary>
    /// FatigueModelVerifier.NormalizeDirection()
    /// </summary>
    /// <param name="direction"></param>
    /// <returns></returns>
    /// <exception cref="ApplicationException"></exception>
    public static Point NormalizeDirection(double[] direction)
    {
        // Needs at least three entries, and any entries beyond the third are ignored. Example: {3,
        // 4, 0} becomes (0.6, 0.8, 0), {0, 0, 0} throws reporting length 0, and {1, 2} throws
        // reporting dimension 2.
        if (direction.Length > 2)
        {
            Point weldNormalDirection = new Point(direction[0], direction[1], direction[2]);
            if (PointAlgorithms.Length(weldNormalDirection) > 0)
            {
                return PointAlgorithms.Normalize(weldNormalDirection);
            }
            throw new ApplicationException("FatigueModelVerifier.NormalizeDirection - The weld normal line direction vector is degenerated. Length = "
                                           + PointAlgorithms.Length(weldNormalDirection).ToString(CultureInfo.InvariantCulture));
        }
        throw new ApplicationException("FatigueModelVerifier.NormalizeDirection -- The weld normal line direction vector is not 3D, its dimension is: "
                                        + direction.Length.ToString(CultureInfo.InvariantCulture)
                                        + ".");
    }

    static (Point normalizedYDirection, Point normalizedZDirection)
        GetNormalizedYDirection(Point weldNormalLineDirection, Point weldLineDirection)
    {
        // With X as the weld normal line, Y is built perpendicular to both X and the weld line,
        // and Z comes from X crossed with Y. When the weld line and the weld normal are
        // perpendicular, Z points along the weld line.
        Point normalizedYDirection = PointAlgorithms.Normalize(PointAlgorithms.CrossProduct(weldLineDirection, weldNormalLineDirection));
        Point normalizedZDirection = PointAlgorithms.Normalize(PointAlgorithms.CrossProduct(weldNormalLineDirection, normalizedYDirection));
        return (normalizedYDirection, normalizedZDirection);
    }

    static DataClasses.Gcoord GetCoordinates1(int node1, SortedDictionary<int, DataClasses.Gcoord> sortedListOfGcoord)
    {
        // Single-node lookup used for the reference start node; a missing node throws.
        if (sortedListOfGcoord.TryGetValue(node1, out DataClasses.Gcoord? node1Coordinates))
        {
            return node1Coordinates;
        }
        throw new ApplicationException("FatigueModelVerifier.GetCoordinates3 - Node coordinates are not present in the data structure.");
    }

    static (DataClasses.Gcoord node1Coordinates, DataClasses.Gcoord node2Coordinates, DataClasses.Gcoord node3Coordinates)
            GetCoordinates3(int node1, int node2, int node3, SortedDictionary<int, DataClasses.Gcoord> sortedListOfGcoord)
    {
        // All three nodes must be present. The lookups short-circuit from left to right, and any
        // miss throws.
        if (sortedListOfGcoord.TryGetValue(node1, out DataClasses.Gcoord? node1Coordinates) &&
                sortedListOfGcoord.TryGetValue(node2, out DataClasses.Gcoord? node2Coordinates) &&
                    sortedListOfGcoord.TryGetValue(node3, out DataClasses.Gcoord? node3Coordinates))
        {
            return (node1Coordinates, node2Coordinates, node3Coordinates);
        }
        throw new ApplicationException("FatigueModelVerifier.GetCoordinates3 - Node coordinates are not present in the data structure.");
    }

    static Point GetVector(DataClasses.Gcoord node1, DataClasses.Gcoord node2)
    {
        // Gives the difference from the first node to the second, so (1, 2, 3) to (4, 6, 3) gives
        // (3, 4, 0). The curve methods depend on this order so that steps away from node 0 project
        // positively onto a weld normal pointing the same way.
        return new Point(node2.Xcoord - node1.Xcoord,
                             node2.Ycoord - node1.Ycoord,
                             node2.Zcoord - node1.Zcoord);
    }

    static Point GetNormalizedVector(DataClasses.Gcoord node1, DataClasses.Gcoord node2)
    {
        // The same difference as GetVector, scaled to unit length: (1, 2, 3) to (4, 6, 3) gives
        // (0.6, 0.8, 0).
        return PointAlgorithms.Normalize(new Point(node2.Xcoord - node1.Xcoord, node2.Ycoord - node1.Ycoord, node2.Zcoord - node1.Zcoord));
    }
}
