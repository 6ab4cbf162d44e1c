/*
 * Static helpers for building the capacity model. They cover plate geometry lookup for a
 * connection, node-coordinate averaging, an element-type check, per-element stress computers and
 * fatigue result specifications read from SIF records, local axes taken from a nine-value node
 * transformation, vector projection onto those axes, lazy filling of coordinate caches, and
 * fixed-length vector arithmetic. The coordinate helpers share a caller-owned SortedDictionary
 * keyed by node number, and they only ever add to it. Callers fill it with GetOnAxisCoordinates,
 * GetCoordinatesFromListOfNodes or GetNeighbourCoordinates before GetCrossSectionPoint or
 * ComputeCentroid index into it, because those two throw on an absent key.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Graph;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.Sif.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.SifApi.CapacityModel;
using Geometry = MELVENIX.Sesam.Sif.Json.Geometry;
namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class CapacityModelHelpers
{
    /// <summary>
    /// Resolves the connection's left and right plate indices, then fetches each plate's geometry
    /// and returns them as (left, right). A missing connection, side or plate index throws
    /// KeyNotFoundException from the dictionary indexers.
    /// </summary>
    public static (Geometry, Geometry) GetCapacityModelGeometriesForLeftAndRightPlate(IUlsThisModel model, int connectionId)
    {
        SortedDictionary<UlsThisModelEnums.UlsAxisSide, int> lookup = model.SortedConnectionGeometryEntityLocation[connectionId];
        var leftPlateId = lookup[UlsThisModelEnums.UlsAxisSide.Left];
        var rightPlateId = lookup[UlsThisModelEnums.UlsAxisSide.Right];
        var leftPlateGeometry = model.SortedPlateGeometryOnPlateIndex[leftPlateId];
        var rightPlateGeometry = model.SortedPlateGeometryOnPlateIndex[rightPlateId];
        return (leftPlateGeometry, rightPlateGeometry);
    }

    /// <summary>
    /// Starts a point at the origin, adds each node's coordinates to it, and then passes
    /// nodes.Count to AveragePoint. Every id in nodes must already be a key of the coordinate
    /// dictionary.
    /// </summary>
    public static Point ComputeCentroid(IReadOnlyDictionary<int, Gcoord> sortedNodeCoordinatesOnInternalIndex, IReadOnlyCollection<int> nodes)
    {
        Point centroid = new Point(0, 0, 0, 0, Point.PointType.Regular);
        foreach (int nodeId in nodes)
        {
            var gnode = sortedNodeCoordinatesOnInternalIndex[nodeId];
            centroid.AddToPoint(gnode.Xcoord, gnode.Ycoord, gnode.Zcoord);
        }
        centroid.AveragePoint(nodes.Count);
        return centroid;
    }

    /// <summary>
    /// Returns false at the first element that is not 1D and true only when every element is 1D,
    /// which includes the case of empty connectivity. The caller string only prefixes the exception
    /// message.
    /// </summary>
    public static bool OnlyBeamElementsAreSupported(UlsFeAdjacencyData stiffenerAdjacency, SortedDictionary<int, Gelmnt1> listOfElementSpecificationsForEntities,
        SortedDictionary<int, int> internalExternalElementMap, string caller = nameof(UlsStressLineConstructionDataForConnection) + "." + nameof(OnlyBeamElementsAreSupported))
    {
        foreach (KeyValuePair<int, Vertex> elementNode in stiffenerAdjacency.ElementNodeConnectivity)
        {
            if (listOfElementSpecificationsForEntities.TryGetValue(elementNode.Key, out var elementSpecification))
            {
                if (Gelmnt1.Is1DElement(elementSpecification.SesamFiniteElementType))
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            // Reached only when TryGetValue fails, since both branches above either continue or
            // return. Building the message looks up the external number, so an element absent from
            // internalExternalElementMap throws KeyNotFoundException instead.
            throw new SesamCoreUlsCapacityModelException(caller + " -- Error internal data structures - element specification not found for element, elementId = " + internalExternalElementMap[elementNode.Key].ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        return true;
    }

    /// <summary>
    /// Builds one stress computer per connected element from its geometry, thicknesses and
    /// material, keyed by element id. It then attaches RDSTRESS-based result specifications to the
    /// hot spot, but only in the SesamFatigue context. Any other context throws, but only after all
    /// the computers have been built.
    /// </summary>
    public static SortedDictionary<int, ISesamCoreElementStressComputer> PrepareStressComputerAndResultSpec(IFatigueCheckPointHotSpot fatigueCheckPointHotSpot,
        ISifDataReader sifDataReader, SesamCoreContext sesamCoreContext)
    {
        List<SesamFiniteElementType> elementTypes = new List<SesamFiniteElementType>();
        SortedDictionary<int, ISesamCoreElementStressComputer> stressComputerDict = new SortedDictionary<int, ISesamCoreElementStressComputer>();
        SortedDictionary<int, IElementStressResultSpecification> resultSpecificationsDict = new SortedDictionary<int, IElementStressResultSpecification>();
        double maximumThickness = 0.0;
        SesamFiniteElementType elementType = default;
        List<Point> coordinates = default;
        List<double> thicknesses = default;
        double[] youngsModulusPoissonsRatioInputData = default;
        // elementTypes is filled in ConnectedElements order, while stressComputerDict is sorted by
        // id. The pairing at the later index i therefore matches only when ConnectedElements comes
        // in ascending id order.
        foreach (var elementId in fatigueCheckPointHotSpot.ConnectedElements)
        {
            DecoderExternalHelpers.GetCoordinatesThicknessAndMaterial(elementId, out elementType, out coordinates, out thicknesses, out youngsModulusPoissonsRatioInputData, sifDataReader);
            elementTypes.Add(elementType);

            var sesamCoreMaterial = SesamCoreMaterialFactory<IIsotropicMaterial>.Create(elementType, youngsModulusPoissonsRatioInputData, isSifData: false);
            var sesamCoreElement = SesamCoreElementFactory.CreateSpecific(
                   elementType,
                   coordinates, thicknesses, FiniteElementBeamPropertiesFactory.Create(), sesamCoreContext);
            // A single thickness of zero or less aborts the whole preparation and reports the
            // element id.
            foreach (double item in thicknesses)
            {
                if (item <= 0.0)
                {
                    throw new SesamCoreUlsCapacityModelException("PrepareStressComputerAndResultSpec - Zero or negative nodal thickness - Element number: "
                        + elementId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                maximumThickness = Math.Max(maximumThickness, item);
            }

            var elementStressComputer = SesamCoreElementStressComputerFactory.Create(sesamCoreElement, sesamCoreMaterial);
            // Add throws ArgumentException if ConnectedElements lists the same id twice.
            stressComputerDict.Add(elementId, elementStressComputer);
        }

        if (sesamCoreContext == SesamCoreContext.SesamFatigue)
        {
            var i = 0;
            foreach (var stressComputer in stressComputerDict)
            {
                var elementType1 = elementTypes[i++];
                // The Icoref of the element's first RDPOINTS record selects the RDIELCOR
                // coordinates, and the element type selects the RDSTRESS record. First() throws
                // InvalidOperationException when a read yields no records.
                var rdpoints = sifDataReader.ReadData("RDPOINTS", new long[] { 1, stressComputer.Key, -1 }).First().Data;
                var rdpointsEntry = new Rdpoints(rdpoints);
                var resultCoordinates = sifDataReader.ReadData("RDIELCOR", new long[] { rdpointsEntry.Icoref, -1, -1 }).First().Data;
                var transformation = sifDataReader.ReadData("RDSTRESS", new long[] { (long)elementType1, -1, -1 }).First().Data;
                var rdStress = FiniteElementResultSpecificationFactory.Create(rdpoints, resultCoordinates, transformation);
                resultSpecificationsDict.Add(stressComputer.Key, rdStress);
            }
            fatigueCheckPointHotSpot.SetResultSpecifications(resultSpecificationsDict);
        }
        else
        {
            throw new SesamCoreUlsCapacityModelException("TestCriticalPlaneSesam.PrepareStressComputerAndResultSpec - Unknown context: " + sesamCoreContext.ToString());
        }

        return stressComputerDict;
    }

    /// <summary>
    /// Axis k, tagged with id -k, takes entries k-1, k+2 and k+5 of the nine values. For example,
    /// [1,0,0,0,1,0,0,0,1] yields the axes (1,0,0), (0,1,0) and (0,0,1). The array needs at least
    /// nine entries.
    /// </summary>
    public static List<Point> GetLocalAxes(double[] nodeTransformation)
    {
      return [
        new Point(-1, nodeTransformation[0], nodeTransformation[3], nodeTransformation[6], Point.PointType.LocalAxis),
        new Point(-2, nodeTransformation[1], nodeTransformation[4], nodeTransformation[7], Point.PointType.LocalAxis),
        new Point(-3, nodeTransformation[2], nodeTransformation[5], nodeTransformation[8], Point.PointType.LocalAxis)
        ];
    }

    /// <summary>
    /// Same first axis as GetLocalAxes, without allocating the other two.
    /// </summary>
    public static Point GetLocalXAxis(double[] nodeTransformation)
    {
      return new Point(-1, nodeTransformation[0], nodeTransformation[3], nodeTransformation[6], Point.PointType.LocalAxis);
    }

    /// <summary>
    /// With reverse set, both the y and z axes are negated, so the identity transformation gives
    /// (0,-1,0) and (0,0,-1). The x axis is not returned.
    /// </summary>
    public static List<Point> GetLocalYzAxes(double[] nodeTransformation, bool reverse = false)
    {
      if (reverse)
      {
        return [
          new Point(-2, -nodeTransformation[1], -nodeTransformation[4], -nodeTransformation[7], Point.PointType.LocalAxis),
          new Point(-3, -nodeTransformation[2], -nodeTransformation[5], -nodeTransformation[8], Point.PointType.LocalAxis)
          ];
      }
      else
      {
        return [
          new Point(-2, nodeTransformation[1], nodeTransformation[4], nodeTransformation[7], Point.PointType.LocalAxis),
          new Point(-3, nodeTransformation[2], nodeTransformation[5], nodeTransformation[8], Point.PointType.LocalAxis)
          ];
      }
    }

    /// <summary>
    /// Projects vector onto each of the three axes by dot product. The first array holds those
    /// components with any of magnitude below tolerance set to 0, and the second holds the raw
    /// components. The flag is set only when the component along localAxes[0] is below tolerance.
    /// For example, with identity axes, vector (1e-9, 2, 0) and tolerance 1e-6, the result is
    /// ([0,2,0], [1e-9,2,0], true).
    /// </summary>
    public static (double[], double[], bool) ComputeElementNodeDelta(Point vector, IReadOnlyList<Point> localAxes, double tolerance)
    {
      double[] globalVectorComponents = [PointAlgorithms.DotProduct(localAxes[0], vector), PointAlgorithms.DotProduct(localAxes[1], vector), PointAlgorithms.DotProduct(localAxes[2], vector)];
      double delta1 = globalVectorComponents[0];
      double delta2 = globalVectorComponents[1];
      double delta3 = globalVectorComponents[2];
      bool collinear = false;

      if (Math.Abs(globalVectorComponents[0]) < tolerance)
      {
        delta1 = 0.0;
        collinear = true;
      }
      if (Math.Abs(globalVectorComponents[1]) < tolerance)
      {
        delta2 = 0.0;
      }
      if (Math.Abs(globalVectorComponents[2]) < tolerance)
      {
        delta3 = 0.0;
      }
      return ([delta1, delta2, delta3], globalVectorComponents, collinear);
    }

    /// <summary>
    /// Collects the closest on-axis node ids that are not yet cached, fetches them in one call, and
    /// keys each result by its Nodeno. Ids are not deduplicated, so if the model returns the same
    /// node twice, the second Add throws.
    /// </summary>
    public static void GetOnAxisCoordinates(IUlsFemModel femModel, List<OnAxisSectionInformation> listOfSectionNodes, SortedDictionary<int, Gcoord> nodeCoordinates)
    {
      List<int> listOfClosestNodesForWhichCoordinatesAreNeeded = new List<int>();
      foreach (OnAxisSectionInformation nodeInformation in listOfSectionNodes)
      {
        if (!nodeCoordinates.ContainsKey(nodeInformation.ClosestOnAxisNodeId))
        {
          listOfClosestNodesForWhichCoordinatesAreNeeded.Add(nodeInformation.ClosestOnAxisNodeId);
        }
      }
      foreach (Gcoord nodeCoord in femModel.ListOfNodeCoordinates(listOfClosestNodesForWhichCoordinatesAreNeeded))
      {
        nodeCoordinates.Add(nodeCoord.Nodeno, nodeCoord);
      }
    }

    /// <summary>
    /// Same caching pattern, but negative ids are skipped and id 0 is requested.
    /// </summary>
    public static void GetCoordinatesFromListOfNodes(IUlsFemModel femModel, List<int> listOfNodes, SortedDictionary<int, Gcoord> nodeCoordinates)
    {
      List<int> listOfClosestNodesForWhichCoordinatesAreNeeded = new List<int>();
      foreach (int nodeId in listOfNodes)
      {
        if (nodeId >= 0 && !nodeCoordinates.ContainsKey(nodeId))
        {
          listOfClosestNodesForWhichCoordinatesAreNeeded.Add(nodeId);
        }
      }
      foreach (Gcoord nodeCoord in femModel.ListOfNodeCoordinates(listOfClosestNodesForWhichCoordinatesAreNeeded))
      {
        nodeCoordinates.Add(nodeCoord.Nodeno, nodeCoord);
      }
    }

    /// <summary>
    /// When the section lies farther than tolerance from the closest on-axis node, the offset (d,
    /// 0, 0) is mapped through the transformation and added to that node's coordinates. The method
    /// then returns false with the next node for d &gt; 0, or the previous node for d &lt; 0.
    /// Otherwise it returns true, the node's own coordinates and its id. With the identity
    /// transformation and d = 0.5, the point moves +0.5 in x.
    /// </summary>
    public static (bool, Point, int) GetCrossSectionPoint(OnAxisSectionInformation nodeId, SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex, double[] transformation, double tolerance)
    {
      var referencePoint = nodeCoordinatesOnInternalIndex[nodeId.ClosestOnAxisNodeId];
      if (Math.Abs(nodeId.DistanceToSection) > tolerance)
      {
        var delteLocal = MatVecOps.MatrixVectorMultiplyTransA(3, transformation, [nodeId.DistanceToSection, 0.0, 0.0]);
        var nodeUsing = nodeId.NextOnAxisNodeId;
        if (nodeId.DistanceToSection < 0.0)
        {
          nodeUsing = nodeId.PreviousOnAxisNodeId;
        }
        return (false, new Point(referencePoint.Nodeno, referencePoint.Xcoord + delteLocal[0], referencePoint.Ycoord + delteLocal[1], referencePoint.Zcoord + delteLocal[2], Point.PointType.Regular), nodeUsing);
      }
      else
      {
        return (true, new Point(referencePoint.Nodeno, referencePoint.Xcoord, referencePoint.Ycoord, referencePoint.Zcoord), nodeId.ClosestOnAxisNodeId);
      }
    }

    /// <summary>
    /// Fetches the coordinates of uncached neighbours in one call and adds them to the shared
    /// cache.
    /// </summary>
    public static void GetNeighbourCoordinates(IUlsFemModel femModel, SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex, int[] listOfNeighbours)
    {
      var remainingListOfNodesToReadCoordinates = GetListOfNodesToGetCoordinates(nodeCoordinatesOnInternalIndex, listOfNeighbours);
      foreach (Gcoord nodeCoord in femModel.ListOfNodeCoordinates(remainingListOfNodesToReadCoordinates))
      {
        nodeCoordinatesOnInternalIndex.Add(nodeCoord.Nodeno, nodeCoord);
      }
    }
    /// <summary>
    /// Unlike GetCoordinatesFromListOfNodes, this skips 0 as well as negative numbers, because it
    /// keeps only numbers greater than zero.
    /// </summary>
    private static List<int> GetListOfNodesToGetCoordinates(SortedDictionary<int, Gcoord> nodeCoordinates,int[] listOfNeighbours)
    {
      List<int> listOfNodesToReadCoordinates = [];
      foreach (var neigbourNodeNumber in listOfNeighbours)
      {
        if (neigbourNodeNumber > 0 && !nodeCoordinates.ContainsKey(neigbourNodeNumber))
        {
          listOfNodesToReadCoordinates.Add(neigbourNodeNumber);
        }
      }
      return listOfNodesToReadCoordinates;
    }

    /// <summary>
    /// Zeroes the first numberOfVectorComponents entries. Counts of 3 and 6 are unrolled, other
    /// counts loop, and a count of zero or less leaves the array unchanged. The array must hold at
    /// least that many entries.
    /// </summary>
    public static void InitializeVector(int numberOfVectorComponents, double[] resultVector)
    {
      if (numberOfVectorComponents == 3 || numberOfVectorComponents == 6)
      {
        resultVector[0] = 0.0;
        resultVector[1] = 0.0;
        resultVector[2] = 0.0;
        if (numberOfVectorComponents == 6)
        {
          resultVector[3] = 0.0;
          resultVector[4] = 0.0;
          resultVector[5] = 0.0;
        }
      }
      else
      {
        for (int i = 0; i < numberOfVectorComponents; i++)
        {
          resultVector[i] = 0.0;
        }
      }
    }

    /// <summary>
    /// Adds inputVector into resultVector element by element over the first
    /// numberOfVectorComponents entries. Both arrays must be at least that long.
    /// </summary>
    public static void VectorAccumulateToResult(int numberOfVectorComponents, double[] inputVector, double[] resultVector)
    {
      if (numberOfVectorComponents == 3 || numberOfVectorComponents == 6)
      {

        resultVector[0] = resultVector[0] + inputVector[0];
        resultVector[1] = resultVector[1] + inputVector[1];
        resultVector[2] = resultVector[2] + inputVector[2];
        if (numberOfVectorComponents == 6)
        {
          resultVector[3] = resultVector[3] + inputVector[3];
          resultVector[4] = resultVector[4] + inputVector[4];
          resultVector[5] = resultVector[5] + inputVector[5];
        }
      }
      else
      {
        for (int i = 0; i < numberOfVectorComponents; i++)
        {
          resultVector[i] = resultVector[i] + inputVector[i];
        }
      }
    }

    /// <summary>
    /// Computes result += scale × input per entry. For example, n = 3, scale 2, input [1,2,3] and
    /// result [1,1,1] give [3,5,7].
    /// </summary>
    public static void ScaleVectorAndAccumulateToResult(int numberOfVectorComponents, double scaleFactor, double[] inputVector, double[] resultVector)
    {
      if (numberOfVectorComponents == 3 || numberOfVectorComponents == 6)
      {
        resultVector[0] = resultVector[0] + inputVector[0] * scaleFactor;
        resultVector[1] = resultVector[1] + inputVector[1] * scaleFactor;
        resultVector[2] = resultVector[2] + inputVector[2] * scaleFactor;
        if (numberOfVectorComponents == 6)
        {
          resultVector[3] = resultVector[3] + inputVector[3] * scaleFactor;
          resultVector[4] = resultVector[4] + inputVector[4] * scaleFactor;
          resultVector[5] = resultVector[5] + inputVector[5] * scaleFactor;
        }
      }
      else
      {
        for (int i = 0; i < numberOfVectorComponents; i++)
        {
          resultVector[i] = resultVector[i] + inputVector[i] * scaleFactor;
        }
      }
    }       

    /// <summary>
    /// Returns a new array of exactly numberOfVectorComponents entries. A negative count makes the
    /// allocation throw OverflowException.
    /// </summary>
    public static double[] ScaleVectorAndAssignToResult(int numberOfVectorComponents, double scaleFactor, double[] inputVector)
    {
      double[] outputVector = new double[numberOfVectorComponents];
      if (numberOfVectorComponents == 3 || numberOfVectorComponents == 6)
      {
        outputVector[0] = inputVector[0] * scaleFactor;
        outputVector[1] = inputVector[1] * scaleFactor;
        outputVector[2] = inputVector[2] * scaleFactor;
        if (numberOfVectorComponents == 6)
        {
          outputVector[3] = inputVector[3] * scaleFactor;
          outputVector[4] = inputVector[4] * scaleFactor;
          outputVector[5] = inputVector[5] * scaleFactor;
        }
      }
      else
      {
        for (int i = 0; i < numberOfVectorComponents; i++)
        {
          outputVector[i] = inputVector[i] * scaleFactor;
        }
      }
      return outputVector;
    }

    /// <summary>
    /// Overwrites rather than accumulates. Each entry is read before the same index is written, so
    /// inputVector and outputVector may be the same array for in-place scaling.
    /// </summary>
    public static void ScaleVectorAndAssignToResult(int numberOfVectorComponents, double scaleFactor, double[] inputVector, double[] outputVector)
    {
      if (numberOfVectorComponents == 3 || numberOfVectorComponents == 6)
      {
        outputVector[0] = inputVector[0] * scaleFactor;
        outputVector[1] = inputVector[1] * scaleFactor;
        outputVector[2] = inputVector[2] * scaleFactor;
        if (numberOfVectorComponents == 6)
        {
          outputVector[3] = inputVector[3] * scaleFactor;
          outputVector[4] = inputVector[4] * scaleFactor;
          outputVector[5] = inputVector[5] * scaleFactor;
        }
      }
      else
      {
        for (int i = 0; i < numberOfVectorComponents; i++)
        {
          outputVector[i] = inputVector[i] * scaleFactor;
        }
      }
    }
  }
