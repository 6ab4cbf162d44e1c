using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Graph;
using Geometry = MELVENIX.Sesam.Sif.Json.Geometry;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Class UlsOnAxisNodeStressExtractionLinesAndElementLevels contains static methods that computes stress extraction lines that are used to compute capacity in ULS,
/// both the stress extraction line as such and the corresponding element levels. The methods defined are:
/// public static Dictionary&lt;int, List&lt;UlsStressExtractionLineAndElementLevels&gt;&gt; Compute(IUlsFemModel femModel, EntConnection connection, List&lt;OnAxisSectionInformation&gt; crossSectionLocations,
///		SortedDictionary&lt;int, Geometry&gt; sortedPlateGeometryOnPlateIndex, SortedDictionary&lt;int, UlsFeAdjacencyData&gt; listOfPlateAdjacencyLists, SortedDictionary&lt;int, double[]&gt; onAxisTransformation,
///		SortedDictionary&lt;int, Gcoord&gt; sortedNodeCoordinatesOnInternalIndex, SortedDictionary&lt;int, Gelmnt1&gt; sortedElementSpecificationsOnInternalIndex, SortedSet&lt;int&gt; onAxisNodeMarker,
///		SortedDictionary&lt;int, int&gt; internalExternalNodeMap, SortedDictionary&lt;int, int&gt; internalExternalElementMap, EngineeringTolerances tolerances, UlsControlOptionSettings controlOptionSettings)
/// --
/// public static (UlsStressExtractionLine, string) GetStressExtractionLine(int nodeId, IUlsFemModel femModel, Geometry plateGeometry, UlsFeAdjacencyData plateAdjacency,
///		SortedDictionary&lt;int, Gcoord&gt; nodeCoordinatesOnInternalIndex, SortedDictionary&lt;int, Gelmnt1&gt; sortedElementSpecificationsOnInternalIndex, double[] nodeTransformation,
///		SortedSet&lt;int&gt; previouslyMarkedNodes, SortedDictionary&lt;int, int&gt; internalExternalNodeMap, SortedDictionary&lt;int, int&gt; internalExternalElementMap,
///		EngineeringTolerances tolerances, UlsControlOptionSettings controlOptionSettings)
/// --
/// public static List&lt;List&lt;UlsStressExtractionElementLevelItem&gt;&gt; GetListOfElementLevelsNew(int onAxisNode, List&lt;int&gt; offAxisNodes, UlsFeAdjacencyData plateAdjacency,
///		SortedDictionary&lt;int, Gcoord&gt; nodeCoordinatesOnInternalIndex, double[] nodeTransformation, SortedDictionary&lt;int, Gelmnt1&gt; elementSpecificationsForPlate,
///		SortedDictionary&lt;int, int&gt; internalExternalNodeMap, SortedDictionary&lt;int, int&gt; internalExternalElementMap, EngineeringTolerances tolerances)
/// --
/// public static (int, UlsThisModelEnums.UlsAxisSide, double, double) GetNextNodeAndAxisSide(int onAxisNodeIdentifier, Gcoord node, double[] nodeTransformation,
///		Point directionOfLocalXAxis, Point directionOfLocalYAxis, Point directionOfLocalZAxis, SortedDictionary&lt;int, Gcoord&gt; nodeCoordinatesOnInternalIndex,
///		int[] listOfNeighbours, double tolerance, SortedDictionary&lt;int, int&gt; internalExternalNodeMap)
/// </summary>
public static class UlsOnAxisNodeStressExtractionLinesAndElementLevels
{
	/// <summary>
	/// Method Compute computes a dictionary of on-axis node to a list of stress extraction lines/element levels collections, used in the ULS code. The input are
	/// IUlsFemModel femModel:									the femModel
	/// EntConnection connection:								the EntConnection
	/// List&lt;OnAxisSectionInformation&gt; crossSectionLocations:	list of cross-sections
	/// SortedDictionary&lt;int, Geometry&gt; sortedPlateGeometryOnPlateIndex: containing mappings from internal plate index to attached plate element indices
	/// SortedDictionary&lt;int, UlsFeAdjacencyData&gt; listOfPlateAdjacencyLists: containing mappings from internal plate index to a UlsFeAdjacencyData
	/// SortedDictionary&lt;int, double[]&gt; onAxisTransformation:	containing mappings from internal on-axis node index to on-axis nodal transformation matrix
	/// SortedDictionary&lt;int, Gcoord&gt; sortedNodeCoordinatesOnInternalIndex: containing mappings from node index to node coordinates
	/// SortedDictionary&lt;int, Gelmnt1&gt; sortedElementSpecificationsOnInternalIndex:	containing mappings from element index to element specification data
	/// SortedSet&lt;int&gt; onAxisNodeMarker:						all on-axis nodes
	/// SortedDictionary&lt;int, int&gt; internalExternalNodeMap:	mappings from internal to SESAM node indentifier
	/// SortedDictionary&lt;int, int&gt; internalExternalElementMap:	mappings from internal to SESAM element indentifier
	/// EngineeringTolerances tolerances:							tolerances
	/// UlsControlOptionSettings controlOptionSettings:				ULS calculation control option settings
	/// --
	/// To compute stress extraction lines just for one node, use the 'GetStressExtractionLine' method
	/// </summary>
	/// <param name="femModel"></param>
	/// <param name="connection"></param>
	/// <param name="crossSectionLocations"></param>
	/// <param name="sortedPlateGeometryOnPlateIndex"></param>
	/// <param name="listOfPlateAdjacencyLists"></param>
	/// <param name="onAxisTransformation"></param>
	/// <param name="sortedNodeCoordinatesOnInternalIndex"></param>
	/// <param name="sortedElementSpecificationsOnInternalIndex"></param>
	/// <param name="onAxisNodeMarker"></param>
	/// <param name="internalExternalNodeMap"></param>
	/// <param name="internalExternalElementMap"></param>
	/// <param name="tolerances"></param>
	/// <param name="controlOptionSettings"></param>
	/// <returns></returns>
	public static Dictionary<int, List<UlsStressExtractionLineAndElementLevels>> Compute(IUlsFemModel femModel, EntConnection connection,
		List<OnAxisSectionInformation> crossSectionLocations, SortedDictionary<int, Geometry> sortedPlateGeometryOnPlateIndex, SortedDictionary<int, UlsFeAdjacencyData> listOfPlateAdjacencyLists,
		SortedDictionary<int, double[]> onAxisTransformation, SortedDictionary<int, Gcoord> sortedNodeCoordinatesOnInternalIndex,
		SortedDictionary<int, Gelmnt1> sortedElementSpecificationsOnInternalIndex, SortedSet<int> onAxisNodeMarker,
		SortedDictionary<int, int> internalExternalNodeMap, SortedDictionary<int, int> internalExternalElementMap, EngineeringTolerances tolerances,
		UlsControlOptionSettings controlOptionSettings)
	{
		// Runs before the walks, which read sortedNodeCoordinatesOnInternalIndex and throw when a
		// node has no entry there.
		CapacityModelHelpers.GetOnAxisCoordinates(femModel, crossSectionLocations, sortedNodeCoordinatesOnInternalIndex);
		var onAxisStressExtractionLinesAndElementLevels = new Dictionary<int, List<UlsStressExtractionLineAndElementLevels>>();

		for (var i = 0; i < connection.Entities.Count; i++)
		{
			// Only group entities are plates here. A plate index missing from the adjacency or
			// geometry dictionaries throws KeyNotFoundException.
			if (connection.EntityTypes[i] != EntEntityType.Group) {continue;}
			var plateIndex = connection.Entities[i];
			
			var plateAdjacency = listOfPlateAdjacencyLists[plateIndex];
			
			var plateGeometry = sortedPlateGeometryOnPlateIndex[plateIndex];

			foreach (var crossSectionLocation in crossSectionLocations)
			{
				// Each cross-section starts from a fresh copy of the on-axis node set. The walk
				// never steps onto on-axis nodes, and the nodes that GetStressExtractionLine adds
				// to this copy do not carry over to the next cross-section or plate.
				var previouslyMarkedNodes = new SortedSet<int>(onAxisNodeMarker);
				var (stressExtractionLine, logString) = GetStressExtractionLine(crossSectionLocation.ClosestOnAxisNodeId, femModel,
					plateGeometry, plateAdjacency, sortedNodeCoordinatesOnInternalIndex,
					sortedElementSpecificationsOnInternalIndex, onAxisTransformation[crossSectionLocation.OnAxisTransformationNode], previouslyMarkedNodes,
					internalExternalNodeMap, internalExternalElementMap, tolerances, controlOptionSettings);

				var stressExtractionLineElementLevelList = GetListOfElementLevels(crossSectionLocation.ClosestOnAxisNodeId,
					stressExtractionLine.OffAxisNodes, plateAdjacency, sortedNodeCoordinatesOnInternalIndex,
					onAxisTransformation[crossSectionLocation.OnAxisTransformationNode],
					sortedElementSpecificationsOnInternalIndex, internalExternalNodeMap, internalExternalElementMap);

				// Several plates and cross-sections can share one closest on-axis node. Each adds
				// its own entry to that node's list, in plate order and then section order.
				if (!onAxisStressExtractionLinesAndElementLevels.TryGetValue(crossSectionLocation.ClosestOnAxisNodeId, out var value))
				{
					value = [];
					onAxisStressExtractionLinesAndElementLevels.Add(crossSectionLocation.ClosestOnAxisNodeId, value);
				}
				value.Add(new UlsStressExtractionLineAndElementLevels(stressExtractionLine, stressExtractionLineElementLevelList));
			}
		}

		return onAxisStressExtractionLinesAndElementLevels;
	}

	/// <summary>
	/// Method GetStressExtractionLine computes one stress extraction line with its nodes and its corresponding element levels, belonging to the specified on-axis node index for a plate and its neighbouring plates. The method returns the tuple (extraction line, error string). The input are
	/// int nodeId:													the on-axis node id for which to compute the stress extraction line
	/// IUlsFemModel femModel:										the ULS FE model
	/// Geometry plateGeometry:										the plate geometry
	/// UlsFeAdjacencyData plateAdjacency:							the plate adjacency connectivity
	/// SortedDictionary&lt;int, Gcoord&gt; nodeCoordinatesOnInternalIndex: SortedDictionary containing all node coordinates in the model
	/// SortedDictionary&lt;int, Gelmnt1&gt; sortedElementSpecificationsOnInternalIndex: SortedDictionary containing all element specifications
	/// double[] nodeTransformation:								a nodal transformation array defining the direction of the local x-axes
	/// SortedSet&lt;int&gt; previouslyMarkedNodes:					SortedSet containing the previously defined (and added) stress extraction lines and elementlevels for the loading condition/on-axis node circumference and mapping
	/// SortedDictionary&lt;int, int&gt; internalExternalNodeMap:	a SortedDictionary mapping internal node indices to SESAM entity identifiers
	/// SortedDictionary&lt;int, int&gt; internalExternalElementMap:	a SortedDictionary mapping internal element indices to SESAM entity identifiers
	/// EngineeringTolerances tolerances:							tolerances
	/// UlsControlOptionSettings controlOptionSettings:				ULS calculation control option settings
	/// </summary>
	/// <param name="nodeId"></param>
	/// <param name="femModel"></param>
	/// <param name="plateGeometry"></param>
	/// <param name="plateAdjacency"></param>
	/// <param name="nodeCoordinatesOnInternalIndex"></param>
	/// <param name="sortedElementSpecificationsOnInternalIndex"></param>
	/// <param name="nodeTransformation"></param>
	/// <param name="previouslyMarkedNodes">SortedSet containing the previously defined (and added) stress extraction lines and elementlevels for the loading condition/on-axis node circumference and mapping</param>
	/// <param name="internalExternalNodeMap"></param>
	/// <param name="internalExternalElementMap"></param>
	/// <param name="tolerances"></param>
	/// <param name="controlOptionSettings"></param>
	/// <returns></returns>
	/// <exception cref="SesamCoreUlsCapacityModelException"></exception>
	/// <exception cref="SesamCoreUlsBetaLimitExceededException"></exception>
	public static (UlsStressExtractionLine, string) GetStressExtractionLine(int nodeId, IUlsFemModel femModel, Geometry plateGeometry,
		UlsFeAdjacencyData plateAdjacency, SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex, SortedDictionary<int, Gelmnt1> sortedElementSpecificationsOnInternalIndex,
		double[] nodeTransformation, SortedSet<int> previouslyMarkedNodes, SortedDictionary<int, int> internalExternalNodeMap, SortedDictionary<int, int> internalExternalElementMap,
		EngineeringTolerances tolerances, UlsControlOptionSettings controlOptionSettings)
	{
		var logString = string.Empty;
		// The local axes are read as columns of the row-major 3x3 transformation: indices 0,3,6
		// give x, 1,4,7 give y and 2,5,8 give z.
		var plateDirectionX = new Point(nodeId, nodeTransformation[0], nodeTransformation[3], nodeTransformation[6], Point.PointType.Vector);
		var plateDirectionY = new Point(nodeId, nodeTransformation[1], nodeTransformation[4], nodeTransformation[7], Point.PointType.Vector);
		var plateDirectionZ = new Point(nodeId, nodeTransformation[2], nodeTransformation[5], nodeTransformation[8], Point.PointType.Vector);

		// A working copy for the walk. Every node inspected as a candidate is marked here, so the
		// walk never turns back or revisits a node. Only the nodes that end up on the line are
		// written back into previouslyMarkedNodes, and that happens at the end.
		var markerNode = new SortedSet<int>(previouslyMarkedNodes);
		var plateWidth = plateGeometry.Width;
		var distance = 0.0;

		var stressExtractionLineNodeAndSideAndLine = new List<(int, UlsThisModelEnums.UlsAxisSide)>();
		int currentNodeId = nodeId, numberOfStressExtractionLinesDefined = 0;
		var defSide = UlsThisModelEnums.UlsAxisSide.NotDefined;

		// Node ids are taken to be positive, and setting the id to 0 is what ends the walk.
		while (currentNodeId > 0)
		{
			if (!nodeCoordinatesOnInternalIndex.TryGetValue(currentNodeId, out var neighbourNode))
			{
				throw new SesamCoreUlsCapacityModelException("UlsOnAxisNodeStressExtractionLinesAndElementLevels.GetStressExtractionLine -- Coordinates not added for node = " + internalExternalNodeMap[currentNodeId].ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			var listOfEligibleNeighbours = GetListOfEligibleNeighbours(neighbourNode, femModel, plateAdjacency,
				nodeCoordinatesOnInternalIndex, sortedElementSpecificationsOnInternalIndex, internalExternalElementMap, markerNode);

			if (listOfEligibleNeighbours.Length > 0)
			{
				// The on-axis nodeId is passed here and is used only in error messages. The step
				// itself starts from neighbourNode, the current node.
				var (nodeId2, side, beta, distanceToAdd) = GetNextNodeAndAxisSide(nodeId, neighbourNode, nodeTransformation, plateDirectionX,
					plateDirectionY, plateDirectionZ, nodeCoordinatesOnInternalIndex, listOfEligibleNeighbours, tolerances.Tolerance, internalExternalNodeMap);

				// Deal with the beta (deviation from 90 degrees) 
				if (beta > tolerances.Beta + tolerances.Tolerance)
				{
					var errorString = "Error: The stiffener end and connected panel edge are not normal to each other at node " + internalExternalNodeMap[currentNodeId] + ". The deviation is more than " + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}", tolerances.Beta) + " degrees. Calculation is aborted.";
					// The beta error is only logged, and the walk continues, when errors are set
					// not to throw or when beta errors are ignored.
					if (controlOptionSettings.ThrowForErrors == UlsThisModelEnums.UlsThrowForErrors.No || controlOptionSettings.IgnoreBetaError == UlsThisModelEnums.UlsIgnoreBetaError.Yes)
						logString += errorString + Environment.NewLine;
					else
						throw new SesamCoreUlsBetaLimitExceededException(errorString);
				}
				else if (beta > tolerances.BetaWarning)
				{
					var warningString = "Warning: The stiffener end and connected panel edge are not normal to each other at node " + internalExternalNodeMap[currentNodeId] + ". The deviation is " + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}", beta) + " degrees, but should be less than " + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}", tolerances.BetaWarning) + " degrees.";
					logString += warningString + Environment.NewLine;
				}

				distance += distanceToAdd;

				// The first accepted step fixes the side for the whole line. That step must be
				// Left or Right. A node 0 with side OnAxis, which means no usable neighbour, stops
				// the calculation here.
				if (defSide is UlsThisModelEnums.UlsAxisSide.NotDefined && numberOfStressExtractionLinesDefined == 0)
				{
					if (side is UlsThisModelEnums.UlsAxisSide.NotDefined or UlsThisModelEnums.UlsAxisSide.OnAxis)
						throw new SesamCoreUlsCapacityModelException("UlsOnAxisNodeStressExtractionLinesAndElementLevels.GetStressExtractionLine -- For node = " + internalExternalNodeMap[currentNodeId].ToString(System.Globalization.CultureInfo.InvariantCulture) + ", an illegal axis definition is computed = " + side);

					defSide = side;
					numberOfStressExtractionLinesDefined = 1;
				}
				if (side == defSide)
				{
					stressExtractionLineNodeAndSideAndLine.Add((nodeId2, side));
					currentNodeId = nodeId2;
				}
				else
				{
					// A step to the other side, or one that returns no node (0), ends the walk.
					// That node is not added to the line.
					currentNodeId = 0;
				}

				// Break the loop will still add the end nodes for the current stress extraction line
				if (distance >= 0.5 * plateWidth + tolerances.Tolerance)
					currentNodeId = 0;
			}
			else
			{
				// Break the loop will still add the end nodes for the current stress extraction line
				currentNodeId = 0;
			}
		}

		// Writes the line nodes into the caller's previouslyMarkedNodes set.
		return (GetStressExtractionLine(previouslyMarkedNodes, stressExtractionLineNodeAndSideAndLine), logString);
	}
	
	public static List<List<UlsStressExtractionElementLevelItem>> GetListOfElementLevelsNew(int onAxisNode, List<int> offAxisNodes,
		UlsFeAdjacencyData plateAdjacency, SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex, double[] nodeTransformation,
		SortedDictionary<int, Gelmnt1> elementSpecificationsForPlate, SortedDictionary<int, int> internalExternalNodeMap,
		SortedDictionary<int, int> internalExternalElementMap, EngineeringTolerances tolerances)
	{
		var elementLevelList = new List<List<UlsStressExtractionElementLevelItem>>();

		var markerNode = new SortedSet<int>();
		// This is the on-axis local x direction, normalised once and used for every segment.
		var plateDirectionX = PointAlgorithms.Normalize(new Point(onAxisNode, nodeTransformation[0], nodeTransformation[3], nodeTransformation[6]));

		var currentNode = onAxisNode;

		foreach (var neighbourNode in offAxisNodes)
		{
			var currentNodeCoordinates = nodeCoordinatesOnInternalIndex[currentNode];
			var neighbourNodeCoordinates = nodeCoordinatesOnInternalIndex[neighbourNode];
			// The segment direction is given the negated node id as its point id.
			var localDirectionOfLocalXAxis = PointAlgorithms.Normalize(new Point(-neighbourNode, neighbourNodeCoordinates.Xcoord - currentNodeCoordinates.Xcoord,
				neighbourNodeCoordinates.Ycoord - currentNodeCoordinates.Ycoord, neighbourNodeCoordinates.Zcoord - currentNodeCoordinates.Zcoord, Point.PointType.Vector));

			if (!plateAdjacency.NodeElementConnectivity.TryGetValue(currentNode, out var vertex))
			{
				throw new SesamCoreUlsCapacityModelException("UlsOnAxisNodeStressExtractionLinesAndElementLevels.GetListOfElementLevelsNew -- Connected elements not found for node = " + internalExternalNodeMap[onAxisNode].ToString(System.Globalization.CultureInfo.InvariantCulture));
			}

			var internalList = new List<UlsStressExtractionElementLevelItem>();

			foreach (var attachedElementId in vertex.Neighbours)
			{
				// Each element is handled once over the whole line and listed under the first
				// segment whose start node touches it.
				if (markerNode.Add(attachedElementId))
				{
					if (!plateAdjacency.ElementNodeConnectivity.TryGetValue(attachedElementId, out var attachedFeVertex))
					{
						throw new SesamCoreUlsCapacityModelException("UlsOnAxisNodeStressExtractionLinesAndElementLevels.GetListOfElementLevelsNew -- Connected nodes not found for element = " + internalExternalElementMap[attachedElementId].ToString(System.Globalization.CultureInfo.InvariantCulture));
					}
					var (elementSide, localNodes, elementNodeDelta) = ComputeElementSideOfLocalYAxis(nodeCoordinatesOnInternalIndex,
						plateDirectionX, localDirectionOfLocalXAxis, currentNodeCoordinates, attachedFeVertex.Neighbours.ToArray(), tolerances.Tolerance);

					var elementSpec = elementSpecificationsForPlate[attachedElementId];
					var (nodeIndex1, nodeIndex2) = Gelmnt1.GetNodeIndexPair(currentNode, neighbourNode, attachedFeVertex.Neighbours);
					var elementLine = Gelmnt1.GetElementLine(elementSpec.SesamFiniteElementType, nodeIndex1, nodeIndex2);

					var elementLineList = new List<int>{currentNode};
					// Element lines 0 to 5 run along the segment, so both nodes are stored. Line 6
					// keeps only the current node, and any other value stops the calculation.
					switch ((int)elementLine) {
						case >= 0 and <= 5:
							elementLineList.Add(neighbourNode);
							break;
						case 6:
							break;
						default:
							throw new SesamCoreUlsCapacityModelException("UlsOnAxisNodeStressExtractionLinesAndElementLevels.GetListOfElementLevelsNew -- Illegal element line definition = " + elementLine);

					} // End of switch

					internalList.Add(new UlsStressExtractionElementLevelItem(elementSide, elementLine, attachedElementId, elementLineList, localNodes, elementNodeDelta));
				} // End of if
			} // End of foreach

			elementLevelList.Add(internalList);

			currentNode = neighbourNode;
		} // End of foreach

		return elementLevelList;
	}

	private static int[] GetListOfEligibleNeighbours(Gcoord node, IUlsFemModel femModel,
		UlsFeAdjacencyData plateAdjacency, SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex,
		SortedDictionary<int, Gelmnt1> sortedElementSpecificationsOnInternalIndex, SortedDictionary<int, int> internalExternalElementMap, SortedSet<int> markerNode)
	{
		var listOfEligibleNeighbourNodes = new List<int>();

		// A node with no attached plate elements gives an empty array, and the caller then ends
		// the walk.
		if (plateAdjacency.NodeElementConnectivity.TryGetValue(node.Nodeno, out var vertex))
		{
			foreach (var elementId in vertex.Neighbours)
			{
				if (plateAdjacency.ElementNodeConnectivity.TryGetValue(elementId, out var vertexInternal) && sortedElementSpecificationsOnInternalIndex.TryGetValue(elementId, out var gelmnt1))
				{
					CapacityModelHelpers.GetNeighbourCoordinates(femModel, nodeCoordinatesOnInternalIndex, vertexInternal.Neighbours.ToArray());
					foreach (var node2 in vertexInternal.Neighbours)
					{
						// Nodes already marked, including on-axis and earlier line nodes, are
						// skipped before the quad edge test.
						if (markerNode.Contains(node2)) continue;

						var useThisNode = true;

						// Only check if the neighbouring node of the current node is on the external boundary for quadrilateral elements
						if (Gelmnt1.IsElementQuad(gelmnt1.SesamFiniteElementType))
							{
								// For quadrilaterals, only nodes that pass the element-line test
								// against the current node are accepted. Other element types
								// accept every unmarked node of the element.
								useThisNode = Gelmnt1.IsElementLineExternalBoundaryLine(node, node2, vertexInternal.Neighbours.ToArray());
							}

						// The node is marked even when it is rejected, so it is judged only once
						// during the walk.
						markerNode.Add(node2);

						if (useThisNode)
						{
							listOfEligibleNeighbourNodes.Add(node2);
						}
					} // End of foreach
				}
				else
				{
					// An element listed at the node but missing from the adjacency or from the
					// specifications stops the calculation.
					throw new SesamCoreUlsCapacityModelException("UlsOnAxisNodeStressExtractionLinesAndElementLevels.GetListOfEligibleNeighbours -- Connected nodes or element specification not found for element = " + internalExternalElementMap[elementId].ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
			} // End of foreach
		}

		return listOfEligibleNeighbourNodes.ToArray();
	}

	private static (UlsThisModelEnums.UlsAxisSide, List<Point>, List<Point>) ComputeElementSideOfLocalYAxis(SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex,
		Point directionOfLocalXAxis, Point directionOfLocalYBarAxis, Gcoord previousNodeCoordinates, int[] elementNodes, double tolerance)
	{
		var elementNodeCenter = new Point(0, 0.0, 0.0, 0.0, Point.PointType.Coordinate);
		var localNodes = new List<Point>();
		foreach (var node in elementNodes)
		{
			var localNodeCoordinates = nodeCoordinatesOnInternalIndex[node];
			localNodes.Add(new Point(localNodeCoordinates.Nodeno, localNodeCoordinates.Xcoord, localNodeCoordinates.Ycoord,
				localNodeCoordinates.Zcoord, Point.PointType.Node));
			elementNodeCenter.AddToPoint(localNodeCoordinates.Xcoord, localNodeCoordinates.Ycoord, localNodeCoordinates.Zcoord);
		}
		// The element centre is the plain average of its node coordinates.
		elementNodeCenter.AveragePoint(elementNodes.Length);

		var unitDir = PointAlgorithms.Normalize(new Point(0, elementNodeCenter.X - previousNodeCoordinates.Xcoord,
			elementNodeCenter.Y - previousNodeCoordinates.Ycoord,
			elementNodeCenter.Z - previousNodeCoordinates.Zcoord, Point.PointType.Vector));
		// Crossing the direction to the element centre with the segment direction gives an axis
		// normal to both. Crossing again gives a third axis, so together with the segment
		// direction they form a right-handed frame at the previous node.
		var dirOfLocalYAxis = PointAlgorithms.CrossProduct(unitDir, directionOfLocalYBarAxis);
		var normDirOfLocalYAxis = PointAlgorithms.Normalize(dirOfLocalYAxis);
		
		var dirOfLocalZAxis = PointAlgorithms.CrossProduct(directionOfLocalYBarAxis, normDirOfLocalYAxis);
		var localDirectionOfLocalYAxis = PointAlgorithms.Normalize(dirOfLocalZAxis);

		// The order of this list decides which component of each delta is which. The first
		// component is the one whose sign DecideOnSideOfLocalYAxis tests.
		var localDirectionOfLocalAxis = new List<Point> { localDirectionOfLocalYAxis, directionOfLocalYBarAxis, normDirOfLocalYAxis };

		var elementNodeDelta = new List<Point>();
		foreach (var localNode in localNodes)
		{
			var delta = new Point(localNode.Id, localNode.X - previousNodeCoordinates.Xcoord,
				localNode.Y - previousNodeCoordinates.Ycoord, localNode.Z - previousNodeCoordinates.Zcoord, Point.PointType.Vector);

			// Each element node offset from the previous node is expressed in the frame built
			// above.
			var (computedGlobalNodeDelta, _, _) = CapacityModelHelpers.ComputeElementNodeDelta(delta, localDirectionOfLocalAxis, tolerance);
			elementNodeDelta.Add(new Point(delta.Id,
				computedGlobalNodeDelta[0], computedGlobalNodeDelta[1], computedGlobalNodeDelta[2], Point.PointType.Delta));
			
		}

		return (DecideOnSideOfLocalYAxis(elementNodeDelta, directionOfLocalXAxis, localDirectionOfLocalYAxis), localNodes, elementNodeDelta);
	}

	private static UlsThisModelEnums.UlsAxisSide DecideOnSideOfLocalYAxis(List<Point> elementNodeDelta, Point directionOfLocalXAxis, Point localDirectionOfLocalXAxis)
	{
		var lessThanZeroSide = 0;
		var greaterThanZeroSide = 0;

		foreach (var localNode in elementNodeDelta)
		{
			// Only the sign of the first component counts. Zero values are counted on neither
			// side, and mixed signs give OnAxis.
			var value = localNode.X;
			switch (value)
			{
				case < 0:
					lessThanZeroSide += 1;
					break;
				case > 0:
					greaterThanZeroSide += 1;
					break;
			}
		}

		var resultingElementSide = UlsThisModelEnums.UlsAxisSide.OnAxis;
		var dotProduct = PointAlgorithms.DotProduct(directionOfLocalXAxis, localDirectionOfLocalXAxis);
		// When the segment frame points against the on-axis x direction, the sides are swapped.
		// The deltas are then turned 180 degrees about y in place, so the caller receives them
		// already turned.
		switch (dotProduct)
		{
			case > 0:
				if (lessThanZeroSide > 0 && greaterThanZeroSide == 0)
					resultingElementSide = UlsThisModelEnums.UlsAxisSide.Left;
				if (greaterThanZeroSide > 0 && lessThanZeroSide == 0)
					resultingElementSide = UlsThisModelEnums.UlsAxisSide.Right;
				break;
			case < 0:
				if (lessThanZeroSide > 0 && greaterThanZeroSide == 0)
					resultingElementSide = UlsThisModelEnums.UlsAxisSide.Right;
				if (greaterThanZeroSide > 0 && lessThanZeroSide == 0)
					resultingElementSide = UlsThisModelEnums.UlsAxisSide.Left;

				foreach (var node in elementNodeDelta)
				{
					node.RotatePointAroundYAxis180Degrees();
				}
				break;
			// A dot product of exactly zero means the two directions are orthogonal and no side
			// can be decided.
			default:
				throw new SesamCoreUlsCapacityModelException("UlsOnAxisNodeStressExtractionLinesAndElementLevels.DecideOnSideOfLocalYAxis -- Local element x-axis orthogonal to on-axis x-axis for on-axis node.");
		}
		return resultingElementSide;
	}
	private static List<List<UlsStressExtractionElementLevelItem>> GetListOfElementLevels(int onAxisNode,
		List<int> offAxisNodes, UlsFeAdjacencyData plateAdjacency, SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex,
		double[] nodeTransformation, SortedDictionary<int, Gelmnt1> elementSpecificationsForPlate, SortedDictionary<int, int> internalExternalNodeMap,
		SortedDictionary<int, int> internalExternalElementMap)
	{
		var elementLevelList = new List<List<UlsStressExtractionElementLevelItem>>();

		var nodeSet = new SortedSet<int>();
		var visitedElements = new SortedSet<int>();
		var listOfCosines = new List<double>();
		var localNodePlateDirection = new Point(onAxisNode, nodeTransformation[0], nodeTransformation[3], nodeTransformation[6]);

		var currentNode = onAxisNode;

		foreach (var neighbourNode in offAxisNodes)
		{
			var currentNodeCoordinates = nodeCoordinatesOnInternalIndex[currentNode];
			
			// Clear and reuse
			nodeSet.Clear();
			// nodeSet holds the two segment end nodes, so ComputeElementSideOfAxis skips them. It
			// also marks the other element nodes as it goes, so within one segment a node shared
			// by two elements is counted only for the first element.
			nodeSet.Add(currentNode);
			nodeSet.Add(neighbourNode);

			if (!plateAdjacency.NodeElementConnectivity.TryGetValue(currentNode, out var vertex))
			{
				throw new SesamCoreUlsCapacityModelException("UlsOnAxisNodeStressExtractionLinesAndElementLevels.GetListOfElementLevels -- Connected elements not found for node = " + internalExternalNodeMap[onAxisNode].ToString(System.Globalization.CultureInfo.InvariantCulture));
			}

			var internalList = new List<UlsStressExtractionElementLevelItem>();

			// Elements are taken in the order the adjacency lists them at the current node.
			foreach (var neighbour in vertex.Neighbours)
			{
				// visitedElements spans the whole line. An element touching two successive line
				// nodes is listed only under the first segment.
				if (!visitedElements.Contains(neighbour))
				{
					// For starter, we cannot have two connections to the same element
					visitedElements.Add(neighbour);

					if (!plateAdjacency.ElementNodeConnectivity.TryGetValue(neighbour, out var vertexInternal))
					{
						throw new SesamCoreUlsCapacityModelException("UlsOnAxisNodeStressExtractionLinesAndElementLevels.GetListOfElementLevels -- Connected nodes not found for element = " + internalExternalElementMap[neighbour].ToString(System.Globalization.CultureInfo.InvariantCulture));
					}

					var elementSide = ComputeElementSideOfAxis(nodeCoordinatesOnInternalIndex, localNodePlateDirection,
						currentNodeCoordinates, vertexInternal.Neighbours.ToArray(), nodeSet, listOfCosines);

					var elementSpec = elementSpecificationsForPlate[neighbour];
					var (nodeIndex1, nodeIndex2) = Gelmnt1.GetNodeIndexPair(currentNode, neighbourNode, vertexInternal.Neighbours.ToArray());
					var elementLine = Gelmnt1.GetElementLine(elementSpec.SesamFiniteElementType, nodeIndex1, nodeIndex2);

					// Both segment end nodes are always stored, whatever element line is found.
					internalList.Add(new UlsStressExtractionElementLevelItem(elementSide, elementLine, neighbour, [currentNode, neighbourNode]));
				} // End of if
			} // End of foreach

			elementLevelList.Add(internalList);

			currentNode = neighbourNode;
		}

		return elementLevelList;
	}

	private static UlsStressExtractionLine GetStressExtractionLine(SortedSet<int> previouslyMarkedNodes, List<(int, UlsThisModelEnums.UlsAxisSide)> stressExtractionLineNodeAndSideAndLine)
	{
		var internalList = new List<int>();

		if (stressExtractionLineNodeAndSideAndLine.Count > 0)
		{
			// The line takes the side of its first node and stops at the first node on a different
			// side.
			var side = stressExtractionLineNodeAndSideAndLine.First().Item2;

			foreach (var (item1, item2) in stressExtractionLineNodeAndSideAndLine)
			{
				if (item2 != side) break;
				internalList.Add(item1);
				// This changes the caller's set, so these nodes are excluded from later walks that
				// share it.
				previouslyMarkedNodes.Add(item1);
			}

			return new UlsStressExtractionLine(side, internalList);
		}
		// With no step taken, the line is empty with side NotDefined.
		return new UlsStressExtractionLine(UlsThisModelEnums.UlsAxisSide.NotDefined, new List<int>());
	}

	///<summary>
	///	Method GetNextNodeAndAxisSide computes the next node up to the width/2 boundary and the on-axis node, based on the 'best-fit simliarity' (i.e. inner product/cosines is the highest).
	///	It returns a tuple: (next plate nodeid, side of on-axis node, beta, scalar value to add to distance (used for last tranformation of nodes))
	///</summary>
	public static (int, UlsThisModelEnums.UlsAxisSide, double, double) GetNextNodeAndAxisSide(int onAxisNodeIdentifier, Gcoord node, double[] nodeTransformation,
		Point directionOfLocalXAxis, Point directionOfLocalYAxis, Point directionOfLocalZAxis, SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex,
		int[] listOfNeighbours, double tolerance, SortedDictionary<int, int> internalExternalNodeMap)
	{
		var resultingNode = 0;
		var result = 0.0;
		var sideIndicator = 0.0;
		var distance = 0.0;

		foreach (var neighbour in listOfNeighbours)
		{
			var gcoordNeighbour = nodeCoordinatesOnInternalIndex[neighbour];

			var v = new Point(gcoordNeighbour.Xcoord - node.Xcoord, gcoordNeighbour.Ycoord - node.Ycoord, gcoordNeighbour.Zcoord - node.Zcoord);

			var lengthOfvpl = PointAlgorithms.Length(v);
			// Coincident nodes would give a zero-length step, so they stop the calculation here.
			if (lengthOfvpl < 1.0E-6 * tolerance)
			{
				throw new SesamCoreUlsCapacityModelException("UlsOnAxisNodeStressExtractionLinesAndElementLevels.GetNextNodeAndAxisSide -- The neighbour vector length is less than the 'zero' tolerance. The on axis node is: " + internalExternalNodeMap[onAxisNodeIdentifier]);
			}

			// The vector defined by v is declared by a local coordinate system, find a fixed coordinate system
			// v = tblock * v_block, v_block = tblock^T*v, tblock^T is the transpose of the nodal transformation
			// Transpose of square matrix: https://en.wikipedia.org/wiki/Matrix_multiplication_algorithm and Wiki C# Math and numerical libraries
			var v_block = MatVecOps.MatrixVectorMultiply(3, nodeTransformation, new[] { v.X, v.Y, v.Z });
			var vPl = new Point(neighbour, v_block[0], v_block[1], v_block[2], Point.PointType.Vector); // F.ex. Vy, Vz the y and z projections on the local y and local z axes respectively

			// Drops the local x component, which projects the step onto the local y-z plane. The
			// cosine between vOut and vPl is 1 when the step is normal to the local x-axis. For
			// example, vPl = (0.1736, 0.9848, 0) gives a cosine of 0.9848 and a beta of 10
			// degrees.
			var vOut = new Point(0, vPl.Y, vPl.Z); // Has only an x-component = 0

			var lengthOfv = PointAlgorithms.Length(vOut);
			
			var dotProduct = 0.0;
			
			// A neighbour that lies almost along the local x-axis keeps a cosine of 0. That value
			// can never beat the current best, so such a neighbour is never chosen. If every
			// neighbour is like this, node 0 is returned with side OnAxis.
			if (lengthOfv >= lengthOfvpl * tolerance)
			{
				var normalizedVOut = PointAlgorithms.Normalize(vOut);
				var normalizedVPaneledger = PointAlgorithms.Normalize(vPl);
				dotProduct = PointAlgorithms.DotProduct(normalizedVOut, normalizedVPaneledger);
			}

			// The neighbour whose step is closest to normal to the local x-axis wins. On a tie the
			// first one listed is kept.
			if (Math.Abs(dotProduct) > Math.Abs(result))
			{
				result = dotProduct;
				resultingNode = gcoordNeighbour.Nodeno;
				// The side is taken from the sign of minus the local y component. A negative local
				// y means Right, a positive one means Left, and zero means OnAxis.
				sideIndicator = -vPl.Y;
				// Only the in-plane part of the step length counts towards the half-width
				// distance.
				distance = lengthOfv;
			}
		}

		// vOut·vPl is Y²+Z² divided by two lengths, so an accepted candidate never gives a
		// negative cosine. This check is a last guard against inconsistent input.
		if (result < 0) throw new SesamCoreUlsCapacityModelException("UlsOnAxisNodeStressExtractionLinesAndElementLevels.GetNextNodeAndAxisSide -- The neighbour projected vector and the neighbour vector are inconsistent which indicates a possible model problem. The on axis node is: " + internalExternalNodeMap[onAxisNodeIdentifier]);
		// Rounding can push the cosine slightly above 1, and Math.Acos would then return NaN.
		if (result > 1) // For numerical issues
			result = 1;

		var definedSide = UlsThisModelEnums.UlsAxisSide.OnAxis;
		if (sideIndicator > 0)
			definedSide = UlsThisModelEnums.UlsAxisSide.Right;
		else if (sideIndicator < 0)
			definedSide = UlsThisModelEnums.UlsAxisSide.Left;

		// The deviation from 90 degrees [0, 90 degrees] with the cos-function on [0, 1]
		var beta = Math.Acos(Math.Abs(result)) * 180.0 / Math.PI;
		return (resultingNode, definedSide, beta, distance);
	}

	private static UlsThisModelEnums.UlsAxisSide ComputeElementSideOfAxis(SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex,
		Point directionOfLocalXAxis, Gcoord previousNodeCoordinates, int[] elementNodes, SortedSet<int> markerNode, List<double> listOfCosines)
	{
		// The list is a reused buffer shared between calls, so it is cleared before each element.
		listOfCosines.Clear();
		
		foreach (var neighbourNode in elementNodes)
		{
			// Nodes already in markerNode are skipped. An element with no new nodes has no cosines
			// and comes out as OnAxis.
			if (!markerNode.Add(neighbourNode)) continue;
			var gcoordNeighbour = nodeCoordinatesOnInternalIndex[neighbourNode];

			var v = PointAlgorithms.Normalize(new Point(
				gcoordNeighbour.Xcoord - previousNodeCoordinates.Xcoord,
				gcoordNeighbour.Ycoord - previousNodeCoordinates.Ycoord,
				gcoordNeighbour.Zcoord - previousNodeCoordinates.Zcoord)); // with x on local x-axis
			
			var cosine = PointAlgorithms.DotProduct(directionOfLocalXAxis, v);
			listOfCosines.Add(cosine);
		}

		var lessThanZeroSide = 0;
		var greaterThanZeroSide = 0;

		foreach (var value in listOfCosines)
		{
			switch (value)
			{
				case < 0:
					lessThanZeroSide += 1;
					break;
				case > 0:
					greaterThanZeroSide += 1;
					break;
			}
		}

		var resultingElementSide = UlsThisModelEnums.UlsAxisSide.OnAxis;
		// An element with nodes on both sides of the axis, or only on it, is OnAxis. Exactly zero
		// cosines are counted on neither side.
		if (lessThanZeroSide > 0 && greaterThanZeroSide == 0)
			resultingElementSide = UlsThisModelEnums.UlsAxisSide.Left;
		if (greaterThanZeroSide > 0 && lessThanZeroSide == 0)
			resultingElementSide = UlsThisModelEnums.UlsAxisSide.Right;

		return resultingElementSide;
	}
}
