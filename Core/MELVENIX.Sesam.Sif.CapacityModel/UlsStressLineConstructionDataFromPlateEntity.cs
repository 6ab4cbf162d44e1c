/*
 * Finds, for each cross-section on a stiffener or girder axis, the rows of plate elements that the
 * section plane crosses or touches, and stores stress extraction data per section index and axis
 * side. The dissection route starts at the section point, inserting a node on an edge when needed,
 * then walks outward: a start node set from the last row gives the next reference point, whose
 * unclaimed elements form the next row. The on-axis node route takes its element levels from
 * helper classes. Both routes code each edge from signed local x offsets against the tolerance,
 * and the code counts pick an extraction case or abort.
 */
using System.Globalization;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.Sif.FiniteElement.NumInt;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Graph;
using Geometry = MELVENIX.Sesam.Sif.Json.Geometry;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// All members are static and keep no state of their own. The marker sets, the edge map, the
    /// adjacency and the result dictionary passed in carry the state, and they are changed in place
    /// as a section is processed.
    /// </summary>
    public static class UlsStressLineConstructionDataFromPlateEntity
    {
        /// <summary>
        /// Handles the sections in list order and writes one entry per section and axis side into
        /// elementStressExtractionIndexAndSideData. Sections with identifier 2, and every section
        /// when standardCheck is false, take the dissection route with a newly built adjacency
        /// pair. The rest take the on-axis node route. Only the dissection route adds text to the
        /// returned string. A section whose side is already stored under the same key makes
        /// IterationFinished throw.
        /// </summary>
        public static string GetElementLineAndDissection(bool standardCheck,
                                                         Dictionary<ISifIndex, Dictionary<UlsThisModelEnums.UlsAxisSide, UlsElementStressExtractionSideData>> elementStressExtractionIndexAndSideData,
                                                         Geometry plateGeometry,                               UlsFeAdjacencyData plateAdjacency,
                                                         IUlsFemModel femModel,                                List<OnAxisSectionInformation> crossSectionLocations,
                                                         SortedDictionary<int, double[]> onAxisTransformation, SortedDictionary<int, Gcoord> sortedNodeCoordinatesOnInternalIndex,                
                                                         SortedDictionary<int, Gelmnt1> sortedElementSpecificationsOnInternalIndex,
                                                         SortedDictionary<int, int> internalExternalElementMap,SortedDictionary<int, int> internalExternalNodeMap,
                                                         SortedSet<int> onAxisNodeMarker,                      EngineeringTolerances tolerances,
                                                         SesamCoreUlsWarning sesamCoreUlsWarning,              UlsControlOptionSettings controlOptionSettings,
                                                         bool storeDataInString)
        {
            // Gathers the dissection route's diagnostic text. It stays empty when
            // storeDataInString is false or when every section takes the on-axis node route.
            var st = string.Empty;
            // The loop variable holds the whole section description, not a bare node id. Its
            // SectionIdentifier and ClosestOnAxisNodeId later form the key under which the result
            // is stored.
            foreach (var nodeId in crossSectionLocations)
            {
                // Sections with identifier 2, or every section when the check is not standard, use
                // the dissection route. All others use the on-axis node route.
                if (nodeId.SectionIdentifier == 2 || !standardCheck)
                {
                    // The cross-section is performed at a dissection. For this type, dissected quads and trias produced insufficiently results at stiffener girder and t-joints when the node connectivity is not ordered appropriately.
                    var tempAdjacency = new Adjacency(plateAdjacency.ElementNodeConnectivity, true, true);
                    // The second adjacency is built from the same element-node connectivity with
                    // the first flag false. The pair is wrapped with the plate's id, and
                    // GetDissectionLine runs its node insertions on these objects, which are
                    // created anew for each dissection section.
                    var tempReverseAdjacency = new Adjacency(plateAdjacency.ElementNodeConnectivity, false, true);
                    var tempFeAdjacencyData = new UlsFeAdjacencyData(plateAdjacency.Id, tempAdjacency, tempReverseAdjacency);

                    // GetDissectionLine stores its levels in the result dictionary itself and
                    // returns only text, which is empty unless storeDataInString is true.
                    st += UlsStressLineConstructionDataFromPlateEntity.GetDissectionLine(elementStressExtractionIndexAndSideData, nodeId, tempFeAdjacencyData,
                                                                     femModel, onAxisTransformation, sortedNodeCoordinatesOnInternalIndex, sortedElementSpecificationsOnInternalIndex,
                                                                     internalExternalElementMap, internalExternalNodeMap, tolerances, storeDataInString);
                }
                else
                {
                    // GetElementLine gets its own copy of the marker set, so changes made for one
                    // section do not carry into the next.
                    var onAxisNodeMarker1 = new SortedSet<int>(onAxisNodeMarker);
                    // No text comes back from this route. The result dictionary and the warning
                    // object are updated inside the call, which also reads controlOptionSettings.
                    UlsStressLineConstructionDataFromPlateEntity.GetElementLine(elementStressExtractionIndexAndSideData, nodeId, plateGeometry, plateAdjacency, femModel, onAxisTransformation,
                                                                sortedNodeCoordinatesOnInternalIndex, sortedElementSpecificationsOnInternalIndex, internalExternalElementMap,
                                                                internalExternalNodeMap, onAxisNodeMarker1, tolerances, sesamCoreUlsWarning, controlOptionSettings);
                }
            }

            // The text of all dissection sections, joined in list order.
            return st;
        }

        /// <summary>
        /// Runs the dissection route for every section in the list, whatever its identifier, and
        /// builds a new adjacency pair and new marker sets for each. For each section it fixes the
        /// reference point, claims the first row around it, codes and finalizes that row, walks
        /// outward with IterateOutFromAxis, and then stores all levels. When storeDataInString is
        /// true, the returned text holds the first-row listing and the walk's text.
        /// </summary>
        public static string GetDissection(Dictionary<ISifIndex, Dictionary<UlsThisModelEnums.UlsAxisSide, UlsElementStressExtractionSideData>> elementStressExtractionIndexAndSideData,
                                           UlsFeAdjacencyData          plateAdjacency, // on plate adjacency
                                           IUlsFemModel                femModel, List<OnAxisSectionInformation> crossSectionLocations,
                                           SortedDictionary<int, double[]> onAxisTransformation,
                                           SortedDictionary<int, Gcoord> sortedNodeCoordinatesOnInternalIndex,
                                           SortedDictionary<int, Gelmnt1> sortedElementSpecificationsOnInternalIndex,
                                           SortedDictionary<int, int> internalExternalElementMap, SortedDictionary<int, int> internalExternalNodeMap,
                                           SortedSet<int> onAxisNodeMarker, EngineeringTolerances tolerances,
                                           bool storeDataInString)
        {
            var st = string.Empty;
            foreach (var nodeId in crossSectionLocations)
            {
                // Maps the identifier of each split edge to the id of the node inserted on it.
                // IterateOutFromAxis reads and extends this map within the section, and
                // GetStartNodeSet uses it to skip edges already split.
                var listOfEdgeMarkers = new SortedDictionary<ComparablePair<int>, int>();

                // Nodes already used as a row centre. InitiateStartNodeSet skips them, so the walk
                // never picks a start node it has already passed.
                var centreNodeMarkers = new SortedSet<int>();

                // The cross-section is performed at a dissection. For this type, dissected quads and trias produced insufficiently results at stiffener girder and t-joints when the node connectivity is not ordered appropriately.
                var tempAdjacency = new Adjacency(plateAdjacency.ElementNodeConnectivity, true,  true);
                var tempReverseAdjacency = new Adjacency(plateAdjacency.ElementNodeConnectivity, false, true);
                var tempFeAdjacencyData = new UlsFeAdjacencyData(plateAdjacency.Id, tempAdjacency, tempReverseAdjacency);

                // Collects every element claimed by any row of this section, including elements
                // the row filter later drops. A claimed element is never offered to a later row of
                // the same section.
                var elementMarker = new SortedSet<int>();

                // Levels are appended in walk order. Index 0 is the first row at the section
                // point, and each following index is one row further out.
                var allElementStressExtractionData = new List<UlsElementStressExtractionLevelData>();

                // The transformation is looked up by the section's transformation node. A missing
                // key throws.
                var transformation = onAxisTransformation[nodeId.OnAxisTransformationNode];
                
                (bool found, Point refPoint, int edgeId) = CapacityModelHelpers.GetCrossSectionPoint(nodeId, sortedNodeCoordinatesOnInternalIndex, transformation, tolerances.Tolerance);

                // If the section point is not an existing node, it lies on the edge between the
                // closest on-axis node and edgeId. A fresh id is inserted there and the edge is
                // marked as split.
                if (!found)
                {
                    // The new id comes from the same adjacency data object that
                    // GetTheNextReferencePoint later asks for further ids during this section's
                    // walk.
                    var referencePointIdentifier = tempFeAdjacencyData.GetNextReferencePointIdentifier;
                    refPoint.UpdatePointId(referencePointIdentifier);

                    // The dictionary is new for this section, so this first Add cannot meet a
                    // duplicate key.
                    listOfEdgeMarkers.Add((new Edge(nodeId.ClosestOnAxisNodeId, edgeId, true)).EdgeIdentifier, referencePointIdentifier);
                    // Registers the new id between the closest on-axis node and edgeId in the two
                    // adjacency objects. The element search around refPoint later looks this id up
                    // in the node-element connectivity and throws if it is not there.
                    Adjacency.InsertNodeBetweenNodes(referencePointIdentifier, nodeId.ClosestOnAxisNodeId, edgeId, tempReverseAdjacency, tempAdjacency);
                }
                else
                {
                    // If the section point is an existing node, that node and its on-axis
                    // neighbours become centre markers. This keeps them out of the start node
                    // search. Neighbour ids of 0 or less mean the neighbour does not exist.
                    centreNodeMarkers.Add(nodeId.ClosestOnAxisNodeId);
                    if (nodeId.PreviousOnAxisNodeId > 0)
                    {
                        centreNodeMarkers.Add(nodeId.PreviousOnAxisNodeId);
                    }

                    if (nodeId.NextOnAxisNodeId > 0)
                    {
                        centreNodeMarkers.Add(nodeId.NextOnAxisNodeId);
                    }
                }

                // Local axes derived from the section transformation. Every element node offset in
                // the rows is measured along these axes from the current reference point.
                var localAxes = CapacityModelHelpers.GetLocalAxes(transformation);
                
                // Claims the elements around refPoint into elementMarker, drops those that are
                // neither crossed nor touched, and checks that all kept elements lie on one axis
                // side. A mixed row throws.
                var elementsAtFirstRow = AdministrateGetElementsAtFirstRow(nodeId, refPoint, transformation, localAxes, elementMarker, tempFeAdjacencyData,
                                                   femModel, sortedNodeCoordinatesOnInternalIndex, sortedElementSpecificationsOnInternalIndex,
                                                   internalExternalElementMap, internalExternalNodeMap, 
                                                                                                                                                                  tolerances,
                                                                                                                                                                  storeDataInString);

                // The filtered first row, keyed by internal element id.
                var elementsAtRow      = elementsAtFirstRow.Item2;

                // Listing text of the first row. It is empty when storeDataInString is false.
                var answer             = elementsAtFirstRow.Item3;
                if (storeDataInString)
                {
                    st += answer;
                }

                // With elementEdge false, an element recorded as connected on one side throws if
                // any edge end lies beyond the tolerance on the other side.
                var elementLineStatus = BuildElementLineStatus(nodeId, tempFeAdjacencyData, sortedElementSpecificationsOnInternalIndex, elementsAtRow,
                                                               internalExternalNodeMap, internalExternalElementMap, tolerances.Tolerance, false, storeDataInString);

                // Turns the coded edges of each first-row element into one extraction case with
                // its stress points. This level also seeds the first start node set of the walk.
                var stressExtractionData = FinalizeElementConnection(elementLineStatus.Item1, internalExternalElementMap);
                allElementStressExtractionData.Add(stressExtractionData);
                
                // The reference point list starts with the section point. IterateOutFromAxis adds
                // each further point it reaches.
                var referencePointData = new UlsReferencePointData();
                referencePointData.TryAddReferencePoint(refPoint);
                // The walk appends further levels to allElementStressExtractionData and grows
                // elementMarker, centreNodeMarkers and listOfEdgeMarkers. It may also insert more
                // nodes into the temporary adjacency through GetTheNextReferencePoint.
                var answer1 = UlsStressLineConstructionDataFromPlateEntity.IterateOutFromAxis(referencePointData, centreNodeMarkers, listOfEdgeMarkers,
                                                                              nodeId, transformation, localAxes, stressExtractionData, allElementStressExtractionData,
                                                                              tempFeAdjacencyData, femModel, sortedNodeCoordinatesOnInternalIndex, sortedElementSpecificationsOnInternalIndex,
                                                                              internalExternalElementMap, internalExternalNodeMap,
                                                                              elementMarker, tolerances, false, storeDataInString);

                if (storeDataInString)
                {
                    st += answer1;
                }

                // Stores refPoint and every level under the section's index. The side comes from
                // the first element of the first row, and a side already stored for the same index
                // throws.
                UlsStressLineConstructionDataFromPlateEntity.IterationFinished(nodeId, refPoint, allElementStressExtractionData, elementLineStatus,
                                                               elementStressExtractionIndexAndSideData, internalExternalNodeMap);
            }

            return st;
        }

        /// <summary>
        /// Single-section form of the dissection route, used by GetElementLineAndDissection. The
        /// caller supplies the adjacency, and the insert calls here and during the walk act on it.
        /// When storeDataInString is true, the returned text holds the first-row listing followed
        /// by the first row's connection text.
        /// </summary>
        public static string GetDissectionLine(Dictionary<ISifIndex, Dictionary<UlsThisModelEnums.UlsAxisSide, UlsElementStressExtractionSideData>> elementStressExtractionIndexAndSideData,
                                               OnAxisSectionInformation nodeId,
                                               UlsFeAdjacencyData tempFeAdjacencyData,               IUlsFemModel femModel,
                                               SortedDictionary<int, double[]> onAxisTransformation, SortedDictionary<int, Gcoord> sortedNodeCoordinatesOnInternalIndex,
                                               SortedDictionary<int, Gelmnt1> sortedElementSpecificationsOnInternalIndex,
                                               SortedDictionary<int, int> internalExternalElementMap,SortedDictionary<int, int> internalExternalNodeMap,
                                               EngineeringTolerances tolerances,
                                               bool storeDataInString)
        {
            var st = string.Empty;
            var listOfEdgeMarkers = new SortedDictionary<ComparablePair<int>, int>();

            var centreNodeMarkers = new SortedSet<int>();

            var allElementStressExtractionData = new List<UlsElementStressExtractionLevelData>();

            // A section whose transformation node is missing from onAxisTransformation throws
            // KeyNotFoundException here.
            var transformation = onAxisTransformation[nodeId.OnAxisTransformationNode];
                
            (bool found, Point refPoint, int edgeId) = CapacityModelHelpers.GetCrossSectionPoint(nodeId, sortedNodeCoordinatesOnInternalIndex, transformation, tolerances.Tolerance);

            // When the section point is not an existing node, it gets a new id and is registered
            // between the closest on-axis node and edgeId. This form passes the adjacency's
            // node-element and element-node maps directly to the insert.
            if (!found)
            {
                var referencePointIdentifier = tempFeAdjacencyData.GetNextReferencePointIdentifier;
                refPoint.UpdatePointId(referencePointIdentifier);

                // The key is built the same way as the edge identifiers that GetStartNodeSet
                // checks before pairing nodes across an edge.
                listOfEdgeMarkers.Add((new Edge(nodeId.ClosestOnAxisNodeId, edgeId, true)).EdgeIdentifier, referencePointIdentifier);
                Adjacency.InsertNodeBetweenNodes(referencePointIdentifier, nodeId.ClosestOnAxisNodeId, edgeId, tempFeAdjacencyData.NodeElementConnectivity, tempFeAdjacencyData.ElementNodeConnectivity);
            }
            else
            {
                // An existing node at the section point, together with its on-axis neighbours
                // whose ids are above 0, is marked as a used centre.
                centreNodeMarkers.Add(nodeId.ClosestOnAxisNodeId);
                if (nodeId.PreviousOnAxisNodeId > 0)
                {
                    centreNodeMarkers.Add(nodeId.PreviousOnAxisNodeId);
                }

                if (nodeId.NextOnAxisNodeId > 0)
                {
                    centreNodeMarkers.Add(nodeId.NextOnAxisNodeId);
                }
            }

            // Claimed elements for this section only. A new set is made on every call.
            var elementMarker      = new SortedSet<int>();

            var localAxes = CapacityModelHelpers.GetLocalAxes(transformation);
                
            // Same first-row step as in GetDissection, using the adjacency supplied by the caller.
            var elementsAtFirstRow = AdministrateGetElementsAtFirstRow(nodeId, refPoint, transformation, localAxes, elementMarker, tempFeAdjacencyData,
                                                                       femModel, sortedNodeCoordinatesOnInternalIndex, sortedElementSpecificationsOnInternalIndex,
                                                                       internalExternalElementMap, internalExternalNodeMap, 
                                                                                                                                                                             tolerances,
                                                                                                                                                                             storeDataInString);

            var elementsAtRow      = elementsAtFirstRow.Item2;

            var answer             = elementsAtFirstRow.Item3;
            if (storeDataInString)
            {
                st += answer;
            }

            var elementLineStatus = BuildElementLineStatus(nodeId, tempFeAdjacencyData, sortedElementSpecificationsOnInternalIndex, elementsAtRow,
                                                           internalExternalNodeMap, internalExternalElementMap, tolerances.Tolerance, false, storeDataInString);

            // Finalizes the first row into level 0, which also feeds the first start node search.
            var stressExtractionData = FinalizeElementConnection(elementLineStatus.Item1, internalExternalElementMap);
            allElementStressExtractionData.Add(stressExtractionData);
            if (storeDataInString)
            {
                // Appends the first row's connection text, which BuildElementLineStatus fills only
                // when storeDataInString is true.
                st += elementLineStatus.Item2;
            }
                
            var referencePointData = new UlsReferencePointData();
            referencePointData.TryAddReferencePoint(refPoint);
            // In this form, the walk's returned text is not added to st.
            UlsStressLineConstructionDataFromPlateEntity.IterateOutFromAxis(referencePointData, centreNodeMarkers, listOfEdgeMarkers,
                                                                            nodeId, transformation, localAxes, stressExtractionData, allElementStressExtractionData,
                                                                            tempFeAdjacencyData, femModel, sortedNodeCoordinatesOnInternalIndex, sortedElementSpecificationsOnInternalIndex,
                                                                            internalExternalElementMap, internalExternalNodeMap,
                                                                            elementMarker, tolerances, false, storeDataInString);

            // Stores the section point and every level under the section's index and the first-row
            // side.
            UlsStressLineConstructionDataFromPlateEntity.IterationFinished(nodeId, refPoint, allElementStressExtractionData, elementLineStatus,
                                                                           elementStressExtractionIndexAndSideData, internalExternalNodeMap);

            return st;
        }
        
        /// <summary>
        /// Builds the filtered first row through GetElementsAtFirstRow and checks that every kept
        /// element has the same AxisSide. For example, two elements on the same side return that
        /// side, while a second element on the other side throws. An empty row returns NotDefined.
        /// The unfiltered row from the inner call is not passed on.
        /// </summary>
        private static (UlsThisModelEnums.UlsAxisSide, Dictionary<int, UlsRowElementDefinition>, string) AdministrateGetElementsAtFirstRow(OnAxisSectionInformation nodeId, Point crossSectionPoint, double[] transformation,
            List<Point> localAxes, SortedSet<int> elementMarker, UlsFeAdjacencyData plateAdjacency,
            IUlsFemModel femModel, SortedDictionary<int, Gcoord> sortedNodeCoordinatesOnInternalIndex,
            SortedDictionary<int, Gelmnt1> elementSpecificationOnInternalIndex,
            SortedDictionary<int, int> internalExternalElementMap,SortedDictionary<int, int> internalExternalNodeMap,
            EngineeringTolerances tolerances,
            bool storeDataInString)
        {
            var answer = string.Empty;
            
            var temp = GetElementsAtFirstRow(femModel, sortedNodeCoordinatesOnInternalIndex, elementSpecificationOnInternalIndex, nodeId, plateAdjacency,
                                             crossSectionPoint, transformation, localAxes, elementMarker, internalExternalNodeMap, internalExternalElementMap, 
                                                                                                                                                                    tolerances,
                                                                                                                                                                    storeDataInString);
            var elementRowLevels = temp.Item1;
            // Listing text of the row, empty unless storeDataInString is true.
            var s = temp.Item3;
            
            answer += s;
            
            // Sometimes the connection of quads and trias needs to be turned to one direction. This leads to left and right sides specifications.
            
            // All the elements are at the same axis side ...
            var axisSide = UlsThisModelEnums.UlsAxisSide.NotDefined;
            // Separates the first element, whose side becomes the reference, from the elements
            // compared against it.
            var count = 0;
            // Every element in the first row must lie on one side of the axis. A mixed row throws,
            // and an empty row returns NotDefined.
            foreach (var item in elementRowLevels)
            {
                if (count == 0)
                {
                    axisSide = item.Value.AxisSide;
                    count++;
                }
                else
                {
                    if (axisSide == item.Value.AxisSide)
                    {
                        count++;
                    }
                    else
                    {
                        count++;
                        throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.AdministrateGetElementsAtFirstRow -- Axis side is not consistent.");
                    }
                }
            }
            
            // Returns the common side, the filtered row and its text.
            return (axisSide, elementRowLevels, answer);
        }

        /// <summary>
        /// On-axis node route for one section. The stress point is the closest on-axis node. A
        /// helper builds the stress extraction line, and that line's off-axis nodes then define the
        /// element levels. Level 0 is coded and finalized here with elementEdge true, the remaining
        /// levels by AddLevelsOutFromAxis, and all levels then go to IterationFinished. No node is
        /// inserted, no walk is made and no text is produced.
        /// </summary>
        public static void GetElementLine(Dictionary<ISifIndex, Dictionary<UlsThisModelEnums.UlsAxisSide, UlsElementStressExtractionSideData>> elementStressExtractionIndexAndSideData,
                                          OnAxisSectionInformation nodeId,
                                          Geometry plateGeometry,                               UlsFeAdjacencyData plateAdjacency, // on plate adjacency
                                          IUlsFemModel femModel,
                                          SortedDictionary<int, double[]> onAxisTransformation, SortedDictionary<int, Gcoord> sortedNodeCoordinatesOnInternalIndex,
                                          SortedDictionary<int, Gelmnt1> sortedElementSpecificationsOnInternalIndex,
                                          SortedDictionary<int, int> internalExternalElementMap, SortedDictionary<int, int> internalExternalNodeMap,
                                          SortedSet<int> onAxisNodeMarker,                      EngineeringTolerances tolerances,
                                          SesamCoreUlsWarning sesamCoreUlsWarning,
                                          UlsControlOptionSettings controlOptionSettings)
        {
            // The stress point for this route is the closest on-axis node itself.
            var onAxisNodeCoordinate = sortedNodeCoordinatesOnInternalIndex[nodeId.ClosestOnAxisNodeId];
            // The point keeps the coordinate record's Nodeno as its id and is stored with the
            // levels as the section point.
            var point = new Point(onAxisNodeCoordinate.Nodeno, onAxisNodeCoordinate.Xcoord, onAxisNodeCoordinate.Ycoord, onAxisNodeCoordinate.Zcoord);

            // Level list in level order, starting with level 0.
            var allElementStressExtractionData = new List<UlsElementStressExtractionLevelData>();
            
            // Item1 carries the off-axis nodes used below, and Item2 is the warning text passed on
            // next. A missing transformation node throws in this lookup.
            var temp3 = UlsOnAxisNodeStressExtractionLinesAndElementLevels.GetStressExtractionLine(nodeId.ClosestOnAxisNodeId, femModel, plateGeometry,
                plateAdjacency, sortedNodeCoordinatesOnInternalIndex, sortedElementSpecificationsOnInternalIndex,
                onAxisTransformation[nodeId.OnAxisTransformationNode],
                onAxisNodeMarker, internalExternalNodeMap, internalExternalElementMap, tolerances, 
                controlOptionSettings);

            // Warnings from the line construction are passed on before the element levels are
            // built.
            sesamCoreUlsWarning.UpdateBetaWarningMessage(temp3.Item2);

            // Groups the elements around the on-axis node into levels, based on the off-axis nodes
            // of the line just built.
            var listOfElementVertexList = UlsOnAxisNodeStressExtractionLinesAndElementLevels.GetListOfElementLevelsNew(nodeId.ClosestOnAxisNodeId, temp3.Item1.OffAxisNodes, 
                plateAdjacency, sortedNodeCoordinatesOnInternalIndex, onAxisTransformation[nodeId.OnAxisTransformationNode], 
                sortedElementSpecificationsOnInternalIndex, internalExternalNodeMap, internalExternalElementMap, tolerances);

            // Combines the line and the level lists into row definitions keyed by level. Key 0
            // must exist, or the indexer in the next call throws.
            var rowInformation = UlsRowElementDefinition.Convert(temp3.Item1, listOfElementVertexList);

            // elementEdge = true lets first-row elements have nodes on both sides without tripping
            // the side checks.
            var temp = BuildElementLineStatus(nodeId, plateAdjacency, sortedElementSpecificationsOnInternalIndex, rowInformation[0],
                                              internalExternalNodeMap, internalExternalElementMap, tolerances.Tolerance, true, false);
            
            // Level 0 becomes the first entry of the level list.
            var line = FinalizeElementConnection(temp.Item1, internalExternalElementMap);
            allElementStressExtractionData.Add(line);

            // Handles levels 1 onward with elementEdge true. storeDataInString is false, so no
            // text is written.
            AddLevelsOutFromAxis(nodeId, rowInformation, allElementStressExtractionData, plateAdjacency, sortedElementSpecificationsOnInternalIndex,
                                 internalExternalElementMap, internalExternalNodeMap, tolerances, true, false);

            // The coded status of level 0 decides the side under which this section is stored.
            IterationFinished(nodeId, point, allElementStressExtractionData, temp, elementStressExtractionIndexAndSideData, internalExternalNodeMap);
        }
        
        // From :    either by UlsMemberForceEntity or from GetDissections
        // Sends off  : UlsElementStressLine's to GetElementLines in UlsMemberForceEntity.
        public static (List<UlsElementStressLinesData>, string) BuildElementLineStatus(OnAxisSectionInformation nodeId,
                                                                                        UlsFeAdjacencyData plateAdjacency,
                                                                                        SortedDictionary<int, Gelmnt1> listOfElementSpecificationsForPlate,
                                                                                        Dictionary<int, UlsRowElementDefinition> elementsAtRow,
                                                                                        SortedDictionary<int, int> internalExternalNodeMap, SortedDictionary<int, int> internalExternalElementMap,
                                                                                        double tolerance,
                                                                                        bool elementEdge,
                                                                                        bool storeDataInString)
        {
            var elementLineStatus = new List<UlsElementStressLinesData>();
            // elementLineStatus is filled in place with one entry per row element. An element
            // whose dissection state is NotDissectedOrConnected, or an unknown state, throws.
            CreateElementConnection(plateAdjacency, listOfElementSpecificationsForPlate, elementsAtRow, elementLineStatus, internalExternalNodeMap, tolerance, elementEdge);

            var answer = string.Empty;
            // Text is built only on request, so the default path skips the string work.
            if (storeDataInString)
            {
                answer += WriteElementConnection("UlsStressLineConstructionDataFromPlateEntity.BuildElementLineStatus", 
                    nodeId, elementLineStatus, internalExternalElementMap);
            }

            // Returns the coded elements and the text, which is empty when storeDataInString is
            // false.
            return (elementLineStatus, answer);
        }

        // From :    either by UlsMemberForceEntity or from GetDissections
        // Sends off  : UlsElementStressLine's to GetElementLines in UlsMemberForceEntity.
        public static UlsElementStressExtractionLevelData FinalizeElementConnection(List<UlsElementStressLinesData> elementLineStatus,
                                                                                    SortedDictionary<int, int> internalExternalElementMap)
        {
            // These containers hold the connected, parallel and dissected edges of the current
            // element only. CollectElementConnectionCheck clears them before each element.
            var listOfConnectedNodes   = new Dictionary<ElementLine, UlsElementStressLineData>();
            var listOfParallelLines    = new Dictionary<ElementLine, UlsElementStressLineData>();
            var listOfDissectedLines   = new Dictionary<ElementLine, UlsElementStressLineData>();
            
            // The counters are indexed as follows: 0 is connected to the lower node, 1 is
            // connected to the upper node, 2 is a parallel line, 3 is a left dissected line, 4 is
            // a right dissected line and 5 is any other line. The same buffer is reused for every
            // element and reset in CollectElementConnectionCheck.
            var array = new int[6] { 0, 0, 0, 0, 0, 0};

            // One entry per element, in the order of elementLineStatus.
            var elementStressExtractionData = new List<UlsElementStressExtractionData>();
            
            foreach (var element in elementLineStatus)
            {
                CollectElementConnectionCheck(element, listOfConnectedNodes, listOfParallelLines, listOfDissectedLines, internalExternalElementMap, array);

                // The counters left by the call above pick the case for this element.
                var elementStressExtractionCode = AssessElementConnectionCheck(array);
                if (elementStressExtractionCode == UlsThisModelEnums.UlsElementStressExtraction.NotDefined)
                {
                    throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.AssessElementConnection -- For element : " +
                                                                 internalExternalElementMap[element.ElementId].ToString(CultureInfo.InvariantCulture) + " at " +
                                                                 element.AxisSide + " side, there is no legal node connection, dissection or parallel line.");
                }

                // Every value that AssessElementConnectionCheck can return other than NotDefined
                // has a case here, and NotDefined has already thrown. Each builder either returns
                // or throws, so every element adds exactly one entry.
                switch (elementStressExtractionCode)
                {
                    case UlsThisModelEnums.UlsElementStressExtraction.ConnectedToOneNode:
                        elementStressExtractionData.Add(UlsStressLineConstructionDataFromPlateEntity.CrossSectionConnectedToOneElementNode(element, listOfConnectedNodes));
                        break;
                    case UlsThisModelEnums.UlsElementStressExtraction.ParallelToElementLine:
                        elementStressExtractionData.Add(UlsStressLineConstructionDataFromPlateEntity.CrossSectionParallelToElementLine(element, listOfParallelLines));
                        break;
                    case UlsThisModelEnums.UlsElementStressExtraction.ParallelToElementDiagonal:
                        // A diagonal crossing is built from the four connected edges by
                        // CrossSectionConnectedToTwoElementNodes.
                        elementStressExtractionData.Add(UlsStressLineConstructionDataFromPlateEntity.CrossSectionConnectedToTwoElementNodes(element, listOfConnectedNodes));
                        break;
                    case UlsThisModelEnums.UlsElementStressExtraction.OneDissectedLineAndConnectedToNode:
                        elementStressExtractionData.Add(UlsStressLineConstructionDataFromPlateEntity.CrossSectionOneDissectedLineAndConnectedToNode(element, listOfConnectedNodes, listOfDissectedLines));
                        break;
                    case UlsThisModelEnums.UlsElementStressExtraction.TwoDissectedLines:
                        elementStressExtractionData.Add(UlsStressLineConstructionDataFromPlateEntity.CrossSectionTwoDissectedLines(element, listOfDissectedLines));
                        break;
                }
            }

            // The level wraps the per-element data in input order.
            return new UlsElementStressExtractionLevelData(elementStressExtractionData);
        }

        /// <summary>
        /// Codes and finalizes every level after the first, in increasing level order, and appends
        /// each to allElementStressExtractionData. Level keys must run from 0 to Count-1 without
        /// gaps, because a missing key throws in the indexer. With three levels, only levels 1 and
        /// 2 are handled here.
        /// </summary>
        public static void AddLevelsOutFromAxis(OnAxisSectionInformation nodeId, Dictionary<int, Dictionary<int, UlsRowElementDefinition>> elementRowLevels, 
                                                List<UlsElementStressExtractionLevelData> allElementStressExtractionData,
                                                UlsFeAdjacencyData plateAdjacency,                    SortedDictionary<int, Gelmnt1> listOfElementSpecificationsForPlate,
                                                SortedDictionary<int, int> internalExternalElementMap, SortedDictionary<int, int> internalExternalNodeMap,
                                                EngineeringTolerances tolerances,
                                                bool elementEdge, 
                                                bool storeDataInString)
        {
            // Level 0 is skipped because the caller has already built and added the first row.
            for (var level = 1; level < elementRowLevels.Count; level++)
            {
                // Each level is coded with the same elementEdge flag that the caller passed.
                var temp = UlsStressLineConstructionDataFromPlateEntity.BuildElementLineStatus(nodeId, plateAdjacency, listOfElementSpecificationsForPlate, elementRowLevels[level],
                                                                                                       internalExternalNodeMap, internalExternalElementMap,
                                                                                                       tolerances.Tolerance, elementEdge, storeDataInString);

                // Finalizing throws if any element of the level matches no extraction case.
                var stressExtractionData = UlsStressLineConstructionDataFromPlateEntity.FinalizeElementConnection(temp.Item1, internalExternalElementMap);
                allElementStressExtractionData.Add(stressExtractionData);
            }
        }

        /// <summary>
        /// Stores the finished levels of one section. The key combines SectionIdentifier and
        /// ClosestOnAxisNodeId, and under it each axis side holds one entry with the section point
        /// and all levels. Only the elements of the first level are checked: they must all share
        /// one side, and that side must not yet be stored for the key.
        /// </summary>
        public static void IterationFinished(OnAxisSectionInformation nodeId, Point crossSectionPoint, List<UlsElementStressExtractionLevelData> allElementStressExtractionData,
                                             (List<UlsElementStressLinesData>, string) elementLineStatus,
                                             Dictionary<ISifIndex, Dictionary<UlsThisModelEnums.UlsAxisSide, UlsElementStressExtractionSideData>> elementStressExtractionIndexAndSideData,
                                             SortedDictionary<int, int> internalExternalNodeMap)
        {
            // Sections with the same identifier and closest on-axis node share this key.
            var idx = SifIndexFactory.Create(nodeId.SectionIdentifier, nodeId.ClosestOnAxisNodeId);
            // The side dictionary for a key is created on first use. Later sections with the same
            // key reuse it, so the other side can still be added.
            if (!elementStressExtractionIndexAndSideData.TryGetValue(idx, out var stressExtractionSideData))
            {
                stressExtractionSideData = new Dictionary<UlsThisModelEnums.UlsAxisSide, UlsElementStressExtractionSideData>();
                elementStressExtractionIndexAndSideData.Add(idx, stressExtractionSideData);
            }

            // The side of the first element labels the whole level. First() throws on an empty
            // list, and any element on a different side aborts.
            var axisSide = elementLineStatus.Item1.First().AxisSide;
            // Counts the elements whose side differs from the first element's side. Any such
            // element aborts with message A.
            var count = 0;
            foreach (var x in elementLineStatus.Item1)
            {
                if (x.AxisSide != axisSide)
                {
                    count++;
                }
            }

            if (count > 0)
            {
                throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.IterationFinished -- For on-axis node: " + internalExternalNodeMap[nodeId.ClosestOnAxisNodeId].ToString(CultureInfo.InvariantCulture) + ", at cross-section identifier: " +
                                                             nodeId.SectionIdentifier.ToString(CultureInfo.InvariantCulture) + ", there is a possible error in the model -- this must be checked - aborts A.");
            }
            
            // Each section index stores at most one result per axis side. A second result for the
            // same side aborts.
            if (stressExtractionSideData.ContainsKey(elementLineStatus.Item1.First().AxisSide))
            {
                throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.IterationFinished -- For on-axis node: " + internalExternalNodeMap[nodeId.ClosestOnAxisNodeId].ToString(CultureInfo.InvariantCulture) + ", at cross-section identifier: " +
                                                             nodeId.SectionIdentifier.ToString(CultureInfo.InvariantCulture) +  ", there is a possible error in the model -- this must be checked - aborts B.");
            }

            // Adds the side entry, holding the section point and the full level list built by the
            // caller.
            stressExtractionSideData.Add(axisSide,
                new UlsElementStressExtractionSideData(crossSectionPoint, allElementStressExtractionData));
        }
        
        /// <summary>
        /// Claims and filters the elements around the section point and, when storeDataInString is
        /// true, lists the kept ones. Returns the filtered row, the unfiltered row with local node
        /// offsets, and the text.
        /// </summary>
        public static (Dictionary<int, UlsRowElementDefinition>, Dictionary<int, UlsRowElement>, string) GetElementsAtFirstRow(IUlsFemModel femModel, SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex, SortedDictionary<int, Gelmnt1> elementSpecificationOnInternalIndex,
                                                                                              OnAxisSectionInformation nodeId,
                                                                                              UlsFeAdjacencyData   plateAdjacency,
                                                                                              Point crossSectionPoint,
                                                                                              double[] transformation,
                                                                                              List<Point> localAxes,
                                                                                              SortedSet<int>       elementMarker,
                                                                                              SortedDictionary<int, int> internalExternalNodeMap, SortedDictionary<int, int> internalExternalElementMap,
                                                                                              EngineeringTolerances tolerances,
                                                                                              bool storeDataInString)
        {
            // Every element considered here is added to elementMarker, whether or not it survives
            // the filter.
            var temp   = GetElementsAtFirstRowBasis(femModel, nodeCoordinatesOnInternalIndex, elementSpecificationOnInternalIndex, plateAdjacency, crossSectionPoint,
                                                    transformation, localAxes, elementMarker, internalExternalNodeMap, internalExternalElementMap, 
                                                                                                                                                                   tolerances);
            
            var elementsAtFirstRow = temp.Item1;
            var elementsAtRowPrevious = temp.Item2;

            // Returns an empty string when storeDataInString is false.
            var answer = WriteElementsAtFirstRow("UlsStressLineConstructionDataFromPlateEntity.GetElementsAtFirstRow", nodeId,
                elementsAtFirstRow, internalExternalElementMap, storeDataInString);
            
            return (elementsAtFirstRow, elementsAtRowPrevious, answer);
        }

        /// <summary>
        /// Walks outward from the first row, one row per pass. Each pass takes the start node set
        /// of the last level, turns it into the next reference point, claims the unclaimed elements
        /// around that point, codes and finalizes them, and appends the new level. Every pass that
        /// continues claims at least one new element, because an empty filtered row ends the loop.
        /// The walk therefore stops after at most as many passes as the adjacency has elements.
        /// Returns the connection text of the walked rows.
        /// </summary>
        public static string IterateOutFromAxis(UlsReferencePointData referencePointData,
                                                SortedSet<int> centreNodeMarkers, SortedDictionary<ComparablePair<int>, int> listOfEdgeMarkers,
                                                OnAxisSectionInformation nodeId, double[] transformation, 
                                                List<Point> localAxes, 
                                                UlsElementStressExtractionLevelData elementStressExtractionData, List<UlsElementStressExtractionLevelData> allElementStressExtractionData,
                                                UlsFeAdjacencyData plateAdjacency,                    
                                                IUlsFemModel femModel,
                                                SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex, SortedDictionary<int, Gelmnt1> listOfElementSpecificationsForPlate,
                                                SortedDictionary<int, int> internalExternalElementMap, SortedDictionary<int, int> internalExternalNodeMap,
                                                SortedSet<int> elementMarker,                         EngineeringTolerances tolerances,
                                                bool elementEdge,
                                                bool storeDataInString)
        {
            // Collects the connection text of the rows of the walk. The first row's text is
            // handled by the callers.
            var answer = string.Empty;
            // Start candidates come from the first-row level passed in, limited to elements in
            // elementMarker and to nodes not used as centres.
            var startNodeSet = GetStartNodeSet(centreNodeMarkers, listOfEdgeMarkers, elementStressExtractionData, elementMarker, plateAdjacency, tolerances);

            // The first row must yield a start node, so this throws. In later rows an empty set
            // simply ends the walk.
            if (startNodeSet.Count <= 0)
            {
                throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.IterateOutFromAxis -- For on-axis node: " +
                                                             internalExternalNodeMap[nodeId.ClosestOnAxisNodeId].ToString(CultureInfo.InvariantCulture) + ", at cross-section identifier: " +
                                                             nodeId.SectionIdentifier.ToString(CultureInfo.InvariantCulture) + ", the start node set is of size = " +
                                                             startNodeSet.Count.ToString(CultureInfo.InvariantCulture) +
                                                             ", -- this must be checked - aborts A.");
            }

            // Either an existing centre node or a new node inserted on an edge between a left node
            // and a right node.
            var nextReferencePoint = GetTheNextReferencePoint(centreNodeMarkers, listOfEdgeMarkers, startNodeSet, nodeId, transformation, plateAdjacency, nodeCoordinatesOnInternalIndex,
                                                              tolerances);
            
            // The first next point is recorded before the loop, so it stays in the reference point
            // data even when no row is found around it.
            referencePointData.TryAddReferencePoint(nextReferencePoint);

            // Each row claims only elements not yet in elementMarker, and claimed elements are
            // added to it. The loop ends on an empty row, an empty start node set or the absence
            // of a next point.
            while (true)
            {
                // Claims into elementMarker every not-yet-claimed element around the point, then
                // keeps only those crossed or touched. Elements dropped here stay claimed.
                var columnInformation = GetElementsInRow(femModel, nodeCoordinatesOnInternalIndex, listOfElementSpecificationsForPlate, plateAdjacency, nextReferencePoint,
                                                         transformation, localAxes, elementMarker, internalExternalNodeMap, internalExternalElementMap, 
                                                                                                                                                               tolerances);

                // No crossed or touched element is left around this point, so the walk has reached
                // the plate edge or already-claimed territory.
                if (columnInformation.Count <= 0)
                {
                    break;
                }

                // Rows of the walk use the elementEdge flag given by the caller. Both dissection
                // callers pass false.
                var temp = BuildElementLineStatus(nodeId, plateAdjacency, listOfElementSpecificationsForPlate, columnInformation,
                                                  internalExternalNodeMap, internalExternalElementMap, 
                                                  tolerances.Tolerance, elementEdge, storeDataInString);
                if (storeDataInString)
                {
                    answer += temp.Item2;
                }

                // Throws if any element of this row matches no extraction case.
                var levelInformation = FinalizeElementConnection(temp.Item1, internalExternalElementMap);
                allElementStressExtractionData.Add(levelInformation);

                // Every element of the new level was claimed into elementMarker during this pass,
                // so the element filter inside keeps all of them.
                startNodeSet = GetStartNodeSet(centreNodeMarkers, listOfEdgeMarkers, levelInformation, elementMarker, plateAdjacency, tolerances);

                if (startNodeSet.Count <= 0)
                {
                    break;
                }

                // May insert a further node into the adjacency and record another split edge.
                nextReferencePoint = GetTheNextReferencePoint(centreNodeMarkers, listOfEdgeMarkers, startNodeSet, nodeId, transformation, plateAdjacency, nodeCoordinatesOnInternalIndex,
                                                              tolerances);

                // A default point from GetTheNextReferencePoint means that neither an existing
                // centre node nor a left and right pair was available.
                if (nextReferencePoint == default(Point))
                {
                    break;
                }
                
                // Points are added in walk order, after the section point and the first next
                // point.
                referencePointData.TryAddReferencePoint(nextReferencePoint);
            }

            // Empty when storeDataInString is false.
            return answer;
        }

        /// <summary>
        /// Picks where the next row is centred. A start node set whose centre id is above 0 uses
        /// that existing node. Otherwise, when both the left and the right ids are above 0, a new
        /// node is inserted on the edge between them and its position on that edge is computed. In
        /// any other case the default point is returned. Ids of -1, which GetStartNodeSet sets for
        /// unchosen nodes, count as absent.
        /// </summary>
        private static Point GetTheNextReferencePoint(SortedSet<int> centreNodeMarkers, SortedDictionary<ComparablePair<int>, int> listOfEdges,
                                                      UlsStartNodeSet startNodeSet,
                                                      OnAxisSectionInformation nodeId, double[] transformation,
                                                      UlsFeAdjacencyData plateAdjacency,
                                                      SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex,
                                                      EngineeringTolerances tolerances)
        {
            // An existing node on the section is preferred over creating a new point. Adding it to
            // the centre markers keeps it out of every later start node set.
            if (startNodeSet.CentreNodeDelta.Id > 0)
            {
                // Throws if the centre id has no coordinate record.
                if (!nodeCoordinatesOnInternalIndex.TryGetValue(startNodeSet.CentreNodeDelta.Id, out var nodeCoordinates))
                {
                    throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.GetTheNextReferencePoint -- Cannot happen at this point -- Centre node coordinates not found: NodeId = " + startNodeSet.CentreNodeDelta.Id.ToString(CultureInfo.InvariantCulture));
                }

                // The marker takes the coordinate record's Nodeno.
                centreNodeMarkers.Add(nodeCoordinates.Nodeno);
                var referencePoint = new Point(nodeCoordinates.Nodeno, nodeCoordinates.Xcoord, nodeCoordinates.Ycoord, nodeCoordinates.Zcoord);
                
                return referencePoint;
            }
            {
                // This branch needs both a left and a right node. A new reference point is
                // inserted between them in the adjacency, and the edge is recorded so later rows
                // do not split it again.
                if (startNodeSet.LeftNodeDelta.Id > 0 && startNodeSet.RightNodeDelta.Id>0)
                {
                    // The new id is taken from the same adjacency data that receives the inserted
                    // node.
                    var referencePointIdentifier = plateAdjacency.GetNextReferencePointIdentifier;

                    // The insert and the edge record happen before the coordinate lookups below,
                    // so they are already in place if a lookup fails and throws.
                    Adjacency.InsertNodeBetweenNodes(referencePointIdentifier, startNodeSet.LeftNodeDelta.Id, startNodeSet.RightNodeDelta.Id, plateAdjacency.NodeElementConnectivity, plateAdjacency.ElementNodeConnectivity);

                    // Add throws if this edge identifier is already recorded for the section.
                    listOfEdges.Add((new Edge(startNodeSet.LeftNodeDelta.Id, startNodeSet.RightNodeDelta.Id, true)).EdgeIdentifier, referencePointIdentifier);
                    
                    if (!nodeCoordinatesOnInternalIndex.TryGetValue(startNodeSet.LeftNodeDelta.Id, out var nodeCoordinatesLeft) ||
                        !nodeCoordinatesOnInternalIndex.TryGetValue(startNodeSet.RightNodeDelta.Id, out var nodeCoordinatesRight))
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.GetTheNextReferencePoint -- Cannot happen at this point -- Left & right node coordinates not found: NodeId = " + referencePointIdentifier.ToString(CultureInfo.InvariantCulture));
                    }
                    
                    // Each point keeps its coordinate record's Nodeno as id.
                    var pointLeft = new Point(nodeCoordinatesLeft.Nodeno, nodeCoordinatesLeft.Xcoord, nodeCoordinatesLeft.Ycoord, nodeCoordinatesLeft.Zcoord);
                    var pointRight = new Point(nodeCoordinatesRight.Nodeno, nodeCoordinatesRight.Xcoord, nodeCoordinatesRight.Ycoord, nodeCoordinatesRight.Zcoord);
                    
                    // The new point's position on the edge comes from the offset of the left node
                    // and the right node's coordinates. Its id is then set to the identifier just
                    // inserted into the adjacency.
                    var nextReferencePoint = UlsStressExtractionLines.ComputeDissectionPoint(pointLeft, startNodeSet.LeftNodeDelta, pointRight, transformation, tolerances.Tolerance);
                    // The incremental values of the referencePoint are outside the EngineeringTolerance ...
                    nextReferencePoint.UpdatePointId(referencePointIdentifier);
                    // The returned point carries the inserted id, so the next element search finds
                    // it in the adjacency.
                    return nextReferencePoint;
                }
            }

            // A default point means no next reference point exists, and IterateOutFromAxis stops
            // on this value.
            return default(Point);
        }
        
        /// <summary>
        /// Basis of the first row. It claims every unclaimed element around the section point into
        /// elementMarker, computes each element's node offsets, then filters. Both the filtered and
        /// the unfiltered dictionaries are returned.
        /// </summary>
        private static (Dictionary<int, UlsRowElementDefinition>, Dictionary<int, UlsRowElement>) GetElementsAtFirstRowBasis(IUlsFemModel femModel,
            SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex, SortedDictionary<int, Gelmnt1> elementSpecificationOnInternalIndex, UlsFeAdjacencyData plateAdjacency, Point crossSectionPoint,
            double[] transformation, List<Point> localAxes, SortedSet<int> elementMarker,
            SortedDictionary<int, int> internalExternalNodeMap, SortedDictionary<int, int> internalExternalElementMap, 
            EngineeringTolerances tolerances)
        {
            // If the cross-section is at a dissection
            // Get the element of the two elements that is located at the extraction point.
            // Connect the appropriate elements at the extraction point and check left and right hand side of the new point.

            var elementsAtRow = new Dictionary<int, UlsRowElement>();
            // Fills elementsAtRow with every element around the point that is not yet in
            // elementMarker, and adds each of them to elementMarker.
            GetElementsInRowConnectedToTheReferencePoint(elementsAtRow,
                femModel, nodeCoordinatesOnInternalIndex, elementSpecificationOnInternalIndex, crossSectionPoint, transformation, localAxes, plateAdjacency,
                elementMarker, internalExternalNodeMap, internalExternalElementMap, tolerances);
            
            // The unfiltered row is returned as well as the filtered one.
            var elementsAtFirstRow = FilterOffElements(elementsAtRow, internalExternalElementMap, tolerances);

            // The unfiltered row keeps elements that neither cross nor touch the section.
            return (elementsAtFirstRow, elementsAtRow);
        }

        /// <summary>
        /// Codes every element of a row. For each element, its connectivity and specification are
        /// looked up, and a miss throws. The element's edges are built from its node offsets, and
        /// the dissection state selects one of three classifiers: symmetric thresholds for
        /// dissected elements, and left-side or right-side thresholds for connected ones. Results
        /// are appended in row enumeration order.
        /// </summary>
        private static void CreateElementConnection(UlsFeAdjacencyData plateAdjacency, SortedDictionary<int, Gelmnt1> listOfElementSpecificationsForPlate,
                                                    Dictionary<int, UlsRowElementDefinition> elementsAtRow,
                                                    List<UlsElementStressLinesData> elementLineStatus, SortedDictionary<int, int> internalExternalNodeMap,
                                                    double tolerance,
                                                    bool elementEdge)
        {
            foreach (var item in elementsAtRow)
            {
                // For all elements in array 'elementsAtFirstRow' all nodes needs to connected at this stage. I.e. one or two nodes is missing.
                if (!plateAdjacency.ElementNodeConnectivity.TryGetValue(item.Key, out var elementVertex))
                {
                    throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CreateElementConnection -- Cannot happen at this point: ElementId = " +
                                                                 item.Key.ToString(CultureInfo.InvariantCulture));
                }

                if (!listOfElementSpecificationsForPlate.TryGetValue(item.Key, out var temp))
                {
                    throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CreateElementConnection -- Cannot happen at this point -- Element specification not found: ElementId = " +
                                                                 item.Key.ToString(CultureInfo.InvariantCulture));
                }
                // Only positive node ids are passed on, matching the filter used when the row
                // element was built.
                var elementInformation = GetElementInformation(item.Value, elementVertex.Neighbours.Where(node => node > 0).ToList(), temp);

                // NotDissectedOrConnected cannot come from FilterOffElements, which drops such
                // elements. Here it aborts, as does any state not listed.
                switch (item.Value.RowElementDissection)
                {
                    case UlsThisModelEnums.UlsElementDissection.Dissected:
                    case UlsThisModelEnums.UlsElementDissection.DissectedAndConnectedToNode:
                    case UlsThisModelEnums.UlsElementDissection.DissectedThroughDiagonal:
                        // All three dissected states share one classifier, which needs no side
                        // guard.
                        elementLineStatus.Add(ElementIsDissected(item.Key, temp.SesamFiniteElementType, item.Value.AxisSide, item.Value.RowElementDissection, elementInformation, item.Value.ElementNodeDelta, tolerance));
                        break;
                    case UlsThisModelEnums.UlsElementDissection.ConnectedToTheLeftAt1Node:
                    case UlsThisModelEnums.UlsElementDissection.ConnectedToTheLeftAt2Nodes:
                    case UlsThisModelEnums.UlsElementDissection.ConnectedToTheLeftAt3Nodes:
                        // Left-connected elements pass internalExternalNodeMap for the error
                        // message and elementEdge for the side guard.
                        elementLineStatus.Add(ElementIsConnectedToTheLeft(item.Key, temp.SesamFiniteElementType, item.Value.AxisSide, item.Value.RowElementDissection, elementInformation, item.Value.ElementNodeDelta, internalExternalNodeMap, tolerance, elementEdge));
                        break;
                    case UlsThisModelEnums.UlsElementDissection.ConnectedToTheRightAt1Node:
                    case UlsThisModelEnums.UlsElementDissection.ConnectedToTheRightAt2Nodes:
                    case UlsThisModelEnums.UlsElementDissection.ConnectedToTheRightAt3Nodes:
                        // Right-connected elements are handled by the mirror classifier with the
                        // same arguments.
                        elementLineStatus.Add(ElementIsConnectedToTheRight(item.Key, temp.SesamFiniteElementType, item.Value.AxisSide, item.Value.RowElementDissection, elementInformation, item.Value.ElementNodeDelta, internalExternalNodeMap, tolerance, elementEdge));
                        break;
                    case UlsThisModelEnums.UlsElementDissection.NotDissectedOrConnected:
                        throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CreateElementConnection -- Cannot happen at this point: UlsRowElementDissection = " +
                                                                     item.Value.RowElementDissection.ToString());
                    default:
                        throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CreateElementConnection -- Cannot happen at this point: UlsRowElementDissection = " +
                                                                     item.Value.RowElementDissection.ToString());
                }
            }
        }

        /// <summary>
        /// Sorts one element's coded edges into the three containers and counts each code in array.
        /// StressLines has unique ElementLine keys, and each edge goes into at most one container,
        /// so none of the Add calls meets a duplicate. Other edges are counted in slot 5 but not
        /// stored. An unknown code throws with the element's external id.
        /// </summary>
        private static void CollectElementConnectionCheck(UlsElementStressLinesData element,
                                                          Dictionary<ElementLine, UlsElementStressLineData> listOfConnectedNodes,
                                                          Dictionary<ElementLine, UlsElementStressLineData> listOfParallelLines,
                                                          Dictionary<ElementLine, UlsElementStressLineData> listOfDissectedLines,
                                                          SortedDictionary<int, int> internalExternalElementMap, int[] array)
        {
            // The containers and counters are shared across elements in the caller, so they must
            // be emptied here. Otherwise the counts from one element would add to the next.
            listOfConnectedNodes.Clear();
            listOfParallelLines.Clear();
            listOfDissectedLines.Clear();

            array[0] = 0;
            array[1] = 0;
            array[2] = 0;
            array[3] = 0;
            array[4] = 0;
            array[5] = 0;

            foreach (var stressLine in element.StressLines)
            {
                // Each edge's code was set earlier by one of the three classifiers.
                var stressLineCode = stressLine.Value.ElementLineCode;

                switch (stressLineCode)
                {
                    case ElementLineCode.ConnectedToLowerNode:
                        listOfConnectedNodes.Add(stressLine.Key, stressLine.Value);
                        array[0]++;
                        break;
                    case ElementLineCode.ConnectedToUpperNode:
                        listOfConnectedNodes.Add(stressLine.Key, stressLine.Value);
                        array[1]++;
                        break;
                    case ElementLineCode.ParallelElementLine:
                        listOfParallelLines.Add(stressLine.Key, stressLine.Value);
                        array[2]++;
                        break;
                    case ElementLineCode.LeftDissectedElementLine:
                        listOfDissectedLines.Add(stressLine.Key, stressLine.Value);
                        array[3]++;
                        break;
                    case ElementLineCode.RightDissectedElementLine:
                        listOfDissectedLines.Add(stressLine.Key, stressLine.Value);
                        array[4]++;
                        break;
                    // Other edges do not take part in the case choice, so only their count is
                    // kept.
                    case ElementLineCode.OtherElementLine:
                        array[5]++;
                        break;
                    default:
                        throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CollectElementConnectionCheck -- For element : " +
                                                                     internalExternalElementMap[element.ElementId].ToString(CultureInfo.InvariantCulture) + " at " +
                                                                     element.AxisSide + " side, there is an illegal ElementLineUlsCode = " + stressLine.Value.ElementLineCode);
                }
            }
        }

        /// <summary>
        /// Maps the counters to an extraction case. The tests are checked in order, and the first
        /// exact match wins. For example, a tria touched only at node n1 has edge (n0,n1) ending on
        /// the section and edge (n1,n2) starting on it. That gives one upper and one lower
        /// connection, 1,1,0,0,0, so the case is ConnectedToOneNode.
        /// </summary>
        private static UlsThisModelEnums.UlsElementStressExtraction AssessElementConnectionCheck(int[] array)
        {
            // The patterns ignore counter 5, so extra non-touching edges never change the result.
            // For example, a quad with one edge crossing left, one crossing right and two
            // untouched edges gives 0,0,0,1,1 and maps to TwoDissectedLines.
            if (array[0] == 1 && array[1] == 1 && array[2] == 0 && array[3] == 0 && array[4] == 0)
            {
                return UlsThisModelEnums.UlsElementStressExtraction.ConnectedToOneNode;
            }

            // A quad with edge (n0,n1) lying on the section gives one parallel edge, a lower
            // connection on (n1,n2), an upper connection on (n3,n0) and one other edge, which is
            // 1,1,1,0,0.
            if (array[0] == 1 && array[1] == 1 && array[2] == 1 && array[3] == 0 && array[4] == 0)
            {
                return UlsThisModelEnums.UlsElementStressExtraction.ParallelToElementLine;
            }

            // A tria cut through corner n0 and across edge (n1,n2) gives a lower connection on
            // (n0,n1), an upper connection on (n2,n0) and one dissected edge. That edge counts as
            // left or right depending on the order of the signs.
            if (array[0] == 1 && array[1] == 1 && array[2] == 0 && array[3] == 1 && array[4] == 0)
            {
                return UlsThisModelEnums.UlsElementStressExtraction.OneDissectedLineAndConnectedToNode;
            }

            if (array[0] == 1 && array[1] == 1 && array[2] == 0 && array[3] == 1 && array[4] == 0)
            {
                return UlsThisModelEnums.UlsElementStressExtraction.OneDissectedLineAndConnectedToNode;
            }

            if (array[0] == 1 && array[1] == 1 && array[2] == 0 && array[3] == 0 && array[4] == 1)
            {
                return UlsThisModelEnums.UlsElementStressExtraction.OneDissectedLineAndConnectedToNode;
            }

            if (array[0] == 1 && array[1] == 1 && array[2] == 0 && array[3] == 0 && array[4] == 1)
            {
                return UlsThisModelEnums.UlsElementStressExtraction.OneDissectedLineAndConnectedToNode;
            }

            // Two dissected edges and no touched node mean the section crosses the element without
            // meeting any corner.
            if (array[0] == 0 && array[1] == 0 && array[2] == 0 && array[3] == 1 && array[4] == 1)
            {
                return UlsThisModelEnums.UlsElementStressExtraction.TwoDissectedLines;
            }

            // Two lower and two upper connections occur when the section passes through two
            // opposite corners of an element. This case is handled as a line parallel to the
            // element diagonal.
            if (array[0] == 2 && array[1] == 2 && array[2] == 0 && array[3] == 0 && array[4] == 0)
            {
                return UlsThisModelEnums.UlsElementStressExtraction.ParallelToElementDiagonal;
            }

            // Any count combination not listed here leads the caller to throw for this element.
            return UlsThisModelEnums.UlsElementStressExtraction.NotDefined;
        }

        /// <summary>
        /// Builds the extraction item for a single touched node. The node shared by the two
        /// connected edges is the one stress point, and only the first edge's id and code are
        /// recorded. Exactly two connected edges are required, and a pair without a shared node
        /// throws with count 0.
        /// </summary>
        private static UlsElementStressExtractionData CrossSectionConnectedToOneElementNode(UlsElementStressLinesData element,
                                                                                            Dictionary<ElementLine, UlsElementStressLineData> listOfConnectedNodes)
        {
            // A single touched node yields two connected edges meeting at that node.
            if (listOfConnectedNodes.Count == 2)
            {
                // First - determine the first and second reference point in the stress line. The only common node is the first reference point ...
                var (elementLineIdList, pointList) = EvaluateConnectedToOneElementNode(listOfConnectedNodes);

                // The list now shall only contain one element ...
                if (pointList.Count == 1)
                {
                    // A single item holds the edge id list and the single point.
                    var elementExtractionItemList = new List<UlsElementStressExtractionItemData>()
                        { new UlsElementStressExtractionItemData(elementLineIdList, pointList)};

                    return new UlsElementStressExtractionData(element.ElementId, element.AxisSide, element.ElementType,
                                    UlsThisModelEnums.UlsElementStressExtraction.ConnectedToOneNode,
                                    elementExtractionItemList, element.ElementNodeDelta);
                }
                
                
                throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CrossSectionConnectedToOneElementNode - Inconsistent data, count  = " + pointList.Count.ToString(CultureInfo.InvariantCulture));
            }
            
            throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CrossSectionConnectedToOneElementNode - Wrong count of container, the count is = " + listOfConnectedNodes.Count.ToString(CultureInfo.InvariantCulture));
        }
        
        /// <summary>
        /// Builds the extraction item for an element that has one edge lying in the section.
        /// </summary>
        private static UlsElementStressExtractionData CrossSectionParallelToElementLine(UlsElementStressLinesData element,
                                                                                                 Dictionary<ElementLine, UlsElementStressLineData> listOfParallelLines)
        {
            // A parallel crossing has exactly one edge lying in the section, and both of its ends
            // are used as stress points.
            if (listOfParallelLines.Count == 1)
            {
                // The only entry in the container.
                var parallelLine = listOfParallelLines.First();

                var elementLineIdList = new List<(ElementLine, ElementLineCode)>()
                    {(parallelLine.Key, parallelLine.Value.ElementLineCode)};

                // Both ends lie on the section, so NodeA and NodeB become the stress points in
                // edge order.
                var pointList = new List<Point>() { parallelLine.Value.ElementStressLineCoreData.NodeA, parallelLine.Value.ElementStressLineCoreData.NodeB };
                
                var elementExtractionItemList = new List<UlsElementStressExtractionItemData>()
                    { new UlsElementStressExtractionItemData(elementLineIdList, pointList)};

                return new UlsElementStressExtractionData(element.ElementId, element.AxisSide, element.ElementType,
                                UlsThisModelEnums.UlsElementStressExtraction.ParallelToElementLine,
                                elementExtractionItemList, element.ElementNodeDelta);
            }

            throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CrossSectionParallelToElementLine - Wrong count of container, the count is = " + listOfParallelLines.Count.ToString(CultureInfo.InvariantCulture));
        }
        
        /// <summary>
        /// Handles a section passing through two opposite corners. The container must hold four
        /// connected edges, and the element must be one of the accepted types.
        /// EvaluateConnectedToTwoElementNodes returns two corner points or throws.
        /// </summary>
        private static UlsElementStressExtractionData CrossSectionConnectedToTwoElementNodes(UlsElementStressLinesData element,
                                                                                                     Dictionary<ElementLine, UlsElementStressLineData> listOfConnectedNodes)
        {
            // A diagonal crossing must produce four connected entries, two for each corner node on
            // the section.
            if (listOfConnectedNodes.Count == 4)
            {
                // Other element types abort with the type named in the message.
                if (ValidElementTypeForCrossSectionConnectedToDiagonal(element.ElementType))
                {
                    // The element line in the result is the diagonal, not one of the four edges.
                    var (elementLineIdList, pointList) = EvaluateConnectedToTwoElementNodes(listOfConnectedNodes);
                    
                    if (pointList.Count == 2)
                    {
                        var elementExtractionItemList = new List<UlsElementStressExtractionItemData>()
                            { new UlsElementStressExtractionItemData(elementLineIdList, pointList)};

                        return new UlsElementStressExtractionData(element.ElementId, element.AxisSide, element.ElementType,
                                        UlsThisModelEnums.UlsElementStressExtraction.ParallelToElementDiagonal,
                                        elementExtractionItemList, element.ElementNodeDelta);
                    }
                
                    throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CrossSectionConnectedToTwoElementNodes - Inconsistent data, count  = " + pointList.Count.ToString(CultureInfo.InvariantCulture));
                }
                
                throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CrossSectionConnectedToTwoElementNodes - Illegal element type  = " + element.ElementType.ToString());
            }

            throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CrossSectionConnectedToTwoElementNodes - Wrong count of container, the count is = " + listOfConnectedNodes.Count.ToString(CultureInfo.InvariantCulture));
        }
        
        /// <summary>
        /// Builds two items: first the dissected edge with both of its end nodes, then the touched
        /// node with the single node shared by the two connected edges.
        /// </summary>
        private static UlsElementStressExtractionData CrossSectionOneDissectedLineAndConnectedToNode(UlsElementStressLinesData element,
                                                                                                               Dictionary<ElementLine, UlsElementStressLineData> listOfConnectedNodes,
                                                                                                               Dictionary<ElementLine, UlsElementStressLineData> listOfDissectedLines)
        {
            // This needs one crossing edge plus the two edges meeting at the touched node.
            if (listOfDissectedLines.Count == 1 && listOfConnectedNodes.Count == 2)
            {
                // First() is the only dissected entry.
                var (elementLineIdListD, pointListD) = EvaluateOneDissectedLine(listOfDissectedLines.First());
                var (elementLineIdListC, pointListC) = EvaluateConnectedToOneElementNode(listOfConnectedNodes);
                
                // A pair of connected edges without a shared node gives count 0 and throws.
                if (pointListC.Count == 1)
                {
                    var elementExtractionItemList = new List<UlsElementStressExtractionItemData>()
                        { new UlsElementStressExtractionItemData(elementLineIdListD, pointListD),
                          new UlsElementStressExtractionItemData(elementLineIdListC, pointListC)};

                    return new UlsElementStressExtractionData(element.ElementId, element.AxisSide, element.ElementType,
                                    UlsThisModelEnums.UlsElementStressExtraction.OneDissectedLineAndConnectedToNode,
                                    elementExtractionItemList, element.ElementNodeDelta);
                }
                
                throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CrossSectionOneDissectedLineAndConnectedToNode - Inconsistent data, count  = " + pointListC.Count.ToString(CultureInfo.InvariantCulture));
            }
            
            throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CrossSectionOneDissectedLineAndConnectedToNode - Wrong count of containers, the counts are = " + listOfDissectedLines.Count.ToString(CultureInfo.InvariantCulture) + " and " +
                                                         listOfConnectedNodes.Count.ToString(CultureInfo.InvariantCulture));
        }
        
        /// <summary>
        /// Needs exactly two dissected edges, and each becomes an item with both of its end nodes.
        /// </summary>
        private static UlsElementStressExtractionData CrossSectionTwoDissectedLines(UlsElementStressLinesData element,
                                                                                             Dictionary<ElementLine, UlsElementStressLineData> listOfDissectedLines)
        {
            if (listOfDissectedLines.Count == 2)
            {
                // With exactly two dissected lines, First and Last give the two distinct crossing
                // edges.
                var (elementLineIdList1, pointList1) = EvaluateOneDissectedLine(listOfDissectedLines.First());
                var (elementLineIdList2, pointList2) = EvaluateOneDissectedLine(listOfDissectedLines.Last());

                var elementExtractionItemList = new List<UlsElementStressExtractionItemData>()
                    { new UlsElementStressExtractionItemData(elementLineIdList1, pointList1), new UlsElementStressExtractionItemData(elementLineIdList2, pointList2)};

                return new UlsElementStressExtractionData(element.ElementId, element.AxisSide, element.ElementType,
                                UlsThisModelEnums.UlsElementStressExtraction.TwoDissectedLines,
                                elementExtractionItemList, element.ElementNodeDelta);
            }

            throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.CrossSectionTwoDissectedLines - Wrong count of containers, the count is = " + listOfDissectedLines.Count.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Chooses the candidate nodes from which the next row is reached. Candidates on the axis,
        /// within the tolerance in local x, give the left point: a single one directly, or, when
        /// there are several, the one farthest away in the yz-plane. Negative and positive
        /// candidates give the start point and the right point. One of each is paired directly;
        /// otherwise only pairs from the same element and type qualify, on an edge not yet split
        /// and, for quads, not the LowerUpper edge, and the last qualifying pair is kept.
        /// </summary>
        private static UlsStartNodeSet GetStartNodeSet(SortedSet<int> centreNodeMarkers, SortedDictionary<ComparablePair<int>, int> listOfEdgeMarkers,
                                                       UlsElementStressExtractionLevelData elementStressExtractionData,
                                                       SortedSet<int> elementsToCheckForStartNodes,
                                                       UlsFeAdjacencyData plateAdjacency,
                                                       EngineeringTolerances tolerances)
        {
            // Rules: As all nodes in adjacency centreNodeMarkers have been accounted for, there can only be two cases:
            // 1. one quad or tria that contains one negative and one zero axis node. Choose the negative node.
            // 2. one triand one quad that contains two zero axis node(s). Choose the shortest choice.

            var (negativeNodes, axisNodes, positiveNodes) = InitiateStartNodeSet(elementStressExtractionData, elementsToCheckForStartNodes, tolerances, centreNodeMarkers);
            
            // An Id of -1 marks "no node chosen". GetTheNextReferencePoint only acts on Ids
            // greater than 0.
            var startNodeSet       = new Point(-1, 0.0, 0.0, 0.0, Point.PointType.Unknown);
            // Points that are not chosen keep id -1, which GetTheNextReferencePoint treats as
            // absent.
            var leftExistingNodes  = new Point(-1, 0.0, 0.0, 0.0, Point.PointType.Unknown);
            var rightExistingNodes = new Point(-1, 0.0, 0.0, 0.0, Point.PointType.Unknown);

            // With no on-axis candidate, the left point stays unchosen.
            if (axisNodes.Count > 0)
            {
                if (axisNodes.Count == 1)
                {
                    // A single on-axis candidate is taken without any distance test.
                    leftExistingNodes.UpdatePoint(axisNodes[0].Item1.Id, axisNodes[0].Item1.X, axisNodes[0].Item1.Y, axisNodes[0].Item1.Z);
                }
                else
                {
                    // Select the largest distance in the yz-plane ..
                    var count = 0;
                    // max starts just below zero, so even a candidate at distance 0 beats it. The
                    // strict comparison keeps the earlier of two equal distances, so 0.4 and 0.4
                    // select index 0.
                    var maxCount = 0;
                    // Somewhat smaller than the engineering tolerance...
                    var max = -tolerances.Tolerance;
                    foreach (var axisNode1 in axisNodes)
                    {
                        // Y and Z are local offsets across the axis, so this is the distance from
                        // the reference point in the section plane. The farthest candidate wins,
                        // for example 0.5 over 0.3.
                        var distance = Math.Sqrt(Math.Pow(axisNode1.Item1.Y, 2.0) + Math.Pow(axisNode1.Item1.Z, 2.0));
                        
                        if (distance>max)
                        {
                            max = distance;
                            maxCount = count;
                        }

                        count++;
                    }
                    leftExistingNodes.UpdatePoint(axisNodes[maxCount].Item1.Id, axisNodes[maxCount].Item1.X, axisNodes[maxCount].Item1.Y, axisNodes[maxCount].Item1.Z);
                }
            }

            if (negativeNodes.Count > 0 && positiveNodes.Count>0)
            {
                // With exactly one negative and one positive candidate, they are paired directly,
                // without the same-element, split-edge or quad-edge checks below.
                if (negativeNodes.Count == 1 && positiveNodes.Count == 1)
                {
                    startNodeSet.UpdatePoint(negativeNodes[0].Item1.Id, negativeNodes[0].Item1.X, negativeNodes[0].Item1.Y, negativeNodes[0].Item1.Z);
                    rightExistingNodes.UpdatePoint(positiveNodes[0].Item1.Id, positiveNodes[0].Item1.X, positiveNodes[0].Item1.Y, positiveNodes[0].Item1.Z);
                }
                else
                {

                    // Every negative candidate is tried against every positive one. With 2 and 3
                    // candidates, that is 6 pairs.
                    foreach (var negativeNode in negativeNodes)
                    {
                        var node1 = negativeNode.Item1;
                        var el = negativeNode.Item2;
                        var type = negativeNode.Item3;
                        
                        foreach (var positiveNode in positiveNodes)
                        {
                            var node2   = positiveNode.Item1;
                            var el2     = positiveNode.Item2;
                            var type2   = positiveNode.Item3;
                            // A start edge needs a negative and a positive node from the same
                            // element, so that the edge actually crosses the section plane.
                            if (el == el2 && type == type2)
                            {
                                // Built the same way as the keys recorded when an edge is split.
                                var edge = new Edge(node1.Id, node2.Id, true);
                                // Edges already split by an inserted reference point are skipped,
                                // so the same edge is never split twice.
                                if (!listOfEdgeMarkers.ContainsKey(edge.EdgeIdentifier))
                                {
                                    // don't dissect the edge of the quad ...
                                    if (Gelmnt1.IsElementQuad(type))
                                    {
                                        // The element's node list gives the positions of the two
                                        // nodes, from which the edge name is found.
                                        if (!plateAdjacency.ElementNodeConnectivity.TryGetValue(el, out var temp1))
                                        {
                                            throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.GetStartNodeSet -- Element specification not found for element id: " + el.ToString(CultureInfo.InvariantCulture));
                                        }

                                        (int index1, int index2) = Gelmnt1.GetNodeIndexPairPositive(node1.Id, node2.Id, temp1.Neighbours);

                                        // For quads, the edge between the lower and upper node
                                        // positions is not used as a start edge.
                                        if (Gelmnt1.GetElementLine(type, index1, index2) == ElementLine.LowerUpper)
                                        {
                                            // Skips to the next positive candidate and keeps any
                                            // pair already chosen.
                                            continue;
                                        }
                                    }
                                    
                                    // Each qualifying pair overwrites the previous one, so the
                                    // last match found in the loop order is used.
                                    startNodeSet.UpdatePoint(node1.Id, node1.X, node1.Y, node1.Z);
                                    rightExistingNodes.UpdatePoint(node2.Id, node2.X, node2.Y, node2.Z);
                                }
                            }
                        }
                    }
                }
            }
            
            // The three working points are wrapped in new Point instances for the result.
            return new UlsStartNodeSet(new Point(startNodeSet), new Point(leftExistingNodes), new Point(rightExistingNodes));
        }

        /// <summary>
        /// Sorts the truncated node offsets of each checked element of a level into three lists by
        /// local x, pairing each node with its element id and type. A node shared by two elements
        /// appears once per element, and nodes already used as centres are skipped.
        /// </summary>
        private static (List<(Point, int, SesamFiniteElementType)>, List<(Point, int, SesamFiniteElementType)>, List<(Point, int, SesamFiniteElementType)>)
            InitiateStartNodeSet(UlsElementStressExtractionLevelData elementStressExtractionData, SortedSet<int> elementsToCheckForStartNodes,
                EngineeringTolerances tolerances, SortedSet<int> centreNodeMarkers)
        {
            var negativeNodes = new List<(Point, int, SesamFiniteElementType)>();
            var axisNodes     = new List<(Point, int, SesamFiniteElementType)>();
            var positiveNodes = new List<(Point, int, SesamFiniteElementType)>();

            foreach (var item in elementStressExtractionData.ElementStressExtractionData)
            {
                // Only elements in the marker set are searched, which covers every element claimed
                // so far for the section.
                if (elementsToCheckForStartNodes.Contains(item.ElementId))
                {
                    foreach (var node in item.ElementNodeDeltaTruncated)
                    {
                        // Nodes already used as centre nodes are excluded, so the walk does not
                        // return to a row already handled.
                        if (!centreNodeMarkers.Contains(node.Id))
                        {
                            // The tolerance band splits nodes into three groups by local x. With
                            // tolerance 0.001, x = -0.002 is negative, 0.0005 is on the axis and
                            // 0.002 is positive.
                            if (node.X<(- tolerances.Tolerance))
                            {
                                negativeNodes.Add((node, item.ElementId, item.ElementType));
                            }
                            else  if (node.X>tolerances.Tolerance)
                            {
                                positiveNodes.Add((node, item.ElementId, item.ElementType));
                            }
                            else
                            {
                                axisNodes.Add((node, item.ElementId, item.ElementType));
                            }
                        }
                    }
                }
            }

            // Lists are in element order, then in node order within each element.
            return (negativeNodes, axisNodes, positiveNodes);
        }

        /// <summary>
        /// Adds to the row every element that shares the reference point's node in the node-element
        /// map and is not yet in elementMarker, and builds each element's local node offsets
        /// relative to that point. A reference point id missing from the map throws. Ids above 0
        /// are reported by external id, and any other id is reported as it is.
        /// </summary>
        private static void GetElementsInRowConnectedToTheReferencePoint(Dictionary<int, UlsRowElement> elementsAtFirstRow, IUlsFemModel femModel, SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex, SortedDictionary<int, Gelmnt1> elementSpecificationOnInternalIndex,
                                                                         Point referencePoint,
                                                                         double[] transformation, List<Point> localAxes,  
                                                                         UlsFeAdjacencyData plateAdjacency, SortedSet<int> elementMarker,
                                                                         SortedDictionary<int, int> internalExternalNodeMap, SortedDictionary<int, int> internalExternalElementMap,
                                                                         EngineeringTolerances tolerances)
        {
            if (plateAdjacency.NodeElementConnectivity.TryGetValue(referencePoint.Id, out var ve))
            {
                // Neighbours here are the ids of the elements that contain the reference node.
                foreach (var el1 in ve.Neighbours)
                {
                    // elementMarker gives each element to exactly one row. An element already
                    // taken by an inner row is not seen again further out.
                    if (!elementMarker.Contains(el1))
                    {
                        // An element with no element-node entry throws, using its external id.
                        if (plateAdjacency.ElementNodeConnectivity.TryGetValue(el1, out var v))
                        {
                            // The element type from the specification decides how the edges are
                            // named later.
                            if (!elementSpecificationOnInternalIndex.TryGetValue(el1, out var tempGel))
                            {
                                throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.GetElementsAtRowConnectedToNode -- Element specification is not found for element, element id: " + internalExternalElementMap[el1].ToString(CultureInfo.InvariantCulture));
                            }
                    
                            // Each element is added only once because the marker test above
                            // rejects repeats. A duplicate key would make Add throw.
                            elementsAtFirstRow.Add(el1, GetRowElementComponents(femModel, el1, tempGel.SesamFiniteElementType, nodeCoordinatesOnInternalIndex, referencePoint,
                                transformation,
                                localAxes, v.Neighbours,
                                tolerances));

                            // The element is marked as soon as it is added, before any filtering,
                            // so it stays out of later rows even if the filter drops it.
                            elementMarker.Add(el1);
                        }
                        else
                        {
                            throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.GetElementsAtRowConnectedToNode -- Element is not connected to an element, element id: " + internalExternalElementMap[el1].ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
            }
            else
            {
                // Only positive ids are mapped to external ids for the message. Any other id is
                // printed as it is.
                if (referencePoint.Id > 0)
                {
                    // A positive id with no external mapping throws KeyNotFoundException in this
                    // message lookup instead.
                    throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.GetElementsAtRowConnectedToNode -- Node is not connected to an element, node id: " + internalExternalNodeMap[referencePoint.Id].ToString(CultureInfo.InvariantCulture));
                }

                throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.GetElementsAtRowConnectedToNode -- Node is not connected to an element, node id: " + referencePoint.Id.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// The same claim-and-filter step as for the first row, used for each row of the walk. Only
        /// the filtered row is returned.
        /// </summary>
        private static Dictionary<int, UlsRowElementDefinition> GetElementsInRow(IUlsFemModel femModel,
            SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex, SortedDictionary<int, Gelmnt1> elementSpecificationOnInternalIndex, UlsFeAdjacencyData plateAdjacency, 
            Point referencePoint, double[] transformation,
            List<Point> localAxes, SortedSet<int> elementMarker,
            
            SortedDictionary<int, int> internalExternalNodeMap, SortedDictionary<int, int> internalExternalElementMap, 
            
            EngineeringTolerances tolerances)
        {
            var elementsAtRow = new Dictionary<int, UlsRowElement>();

            GetElementsInRowConnectedToTheReferencePoint(elementsAtRow, femModel, nodeCoordinatesOnInternalIndex, elementSpecificationOnInternalIndex, referencePoint, transformation, localAxes, plateAdjacency,
                elementMarker, internalExternalNodeMap, internalExternalElementMap, 
                tolerances);

            // Elements that neither cross nor touch the section are left out here but stay in
            // elementMarker.
            return FilterOffElements(elementsAtRow, internalExternalElementMap, tolerances);
        }

        /// <summary>
        /// Keeps the elements that cross or touch the section at the reference point, and attaches
        /// the dissection state and the axis side found with the tolerance. The node offsets are
        /// carried over unchanged.
        /// </summary>
        private static Dictionary<int, UlsRowElementDefinition> FilterOffElements(Dictionary<int, UlsRowElement> initialElementsAtRow, 
            SortedDictionary<int, int> internalExternalElementMap, EngineeringTolerances tolerances)
        {
            // Removes element with only one node or less at row.
            var elementsAtRow = new Dictionary<int, UlsRowElementDefinition>();
            // Results follow the input dictionary's enumeration order.
            foreach (var item in initialElementsAtRow)
            {
                // Elements that neither cross nor touch the section at the reference point are
                // dropped from the row.
                var state = item.Value.IsElementDissectedOrConnected(tolerances.Tolerance, internalExternalElementMap);
                if (state != UlsThisModelEnums.UlsElementDissection.NotDissectedOrConnected)
                {
                    // The side is determined only for kept elements, and
                    // AdministrateGetElementsAtFirstRow later checks it for the first row.
                    var axisSideState = item.Value.IsElementOnTheLeftOrRightSideOfStiffenerGirderAxis(tolerances.Tolerance);
                    var temp = new UlsRowElementDefinition(item.Value.ElementNodeDelta, state, axisSideState);
                    elementsAtRow.Add(item.Key, temp);
                }
            }

            return elementsAtRow;
        }

        /// <summary>
        /// Builds one edge record per consecutive pair of the element's offset nodes, and closes
        /// the loop from the last node to the first. The edge name comes from the two nodes'
        /// positions in elementNodes and from the element type. Each record also carries the
        /// element's axis side.
        /// </summary>
        private static List<UlsElementStressLineCoreData> GetElementInformation(UlsRowElementDefinition element, List<int> elementNodes, Gelmnt1 elementSpec)
        {
            var temp = new List<UlsElementStressLineCoreData>();
            
            for (var index = 0; index < element.ElementNodeDelta.Count; index++)
            {
                var nodeX1 = element.ElementNodeDelta[index];

                // The last node wraps to the first, so a 4-node element yields the edges (0,1),
                // (1,2), (2,3) and (3,0), and a 3-node element yields three edges.
                var nodeX2 = element.ElementNodeDelta[index < (element.ElementNodeDelta.Count-1) ? index + 1 : 0];

                (var nodeIndex1, var nodeIndex2) = Gelmnt1.GetNodeIndexPair(nodeX1.Id, nodeX2.Id, elementNodes);
                
                // Each record holds both end points with their local offsets, so the classifiers
                // can read NodeADeltaX and NodeBDeltaX.
                temp.Add(new UlsElementStressLineCoreData(nodeX1, nodeX2, 
                    Gelmnt1.GetElementLine(elementSpec.SesamFiniteElementType, nodeIndex1, nodeIndex2),
                    element.AxisSide));
            }
            return temp;
        }
        
        /// <summary>
        /// Codes each edge of an element cut by the section with symmetric thresholds. The signs of
        /// the two end offsets decide between a right or left crossing, a parallel edge, a
        /// connection at the lower or upper node, or another edge. For example, with tolerance
        /// 0.001, NodeA dX = 0.4 and NodeB dX = 0.0002 give ConnectedToUpperNode, while 0.3 with
        /// 0.5 gives OtherElementLine.
        /// </summary>
        private static UlsElementStressLinesData ElementIsDissected(int elementId, SesamFiniteElementType elementType, UlsThisModelEnums.UlsAxisSide axisSide,
            UlsThisModelEnums.UlsElementDissection elementDissection, List<UlsElementStressLineCoreData> elementLineInformation, List<Point> elementNodeDelta, double tolerance)
        {
            // Keyed by edge name, so each edge of the element has one entry.
            var elementLineStatus = new Dictionary<ElementLine, UlsElementStressLineData>();
            foreach (var el1 in elementLineInformation)
            {
                // The signed offsets along the local x-axis classify each element edge. A node
                // counts as on the cross-section when |dX| < tolerance. With tolerance 0.001,
                // NodeA dX = +0.3 and NodeB dX = -0.2 give a right dissected line, and the reverse
                // signs give a left one.
                if (el1.NodeADeltaX>tolerance && el1.NodeBDeltaX<-tolerance)
                {
                    // if line is dissected it can never be connected to another element line ...
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.RightDissectedElementLine, el1));
                }
                else if (el1.NodeADeltaX < -tolerance && el1.NodeBDeltaX > tolerance)
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.LeftDissectedElementLine, el1));
                }
                else if (Math.Abs(el1.NodeADeltaX) < tolerance && Math.Abs(el1.NodeBDeltaX) <tolerance )
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.ParallelElementLine, el1));
                }
                else if (Math.Abs(el1.NodeADeltaX) > tolerance && Math.Abs(el1.NodeBDeltaX) < tolerance)
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.ConnectedToUpperNode, el1));
                }
                else if (Math.Abs(el1.NodeADeltaX) < tolerance && Math.Abs(el1.NodeBDeltaX) > tolerance)
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.ConnectedToLowerNode, el1));
                }
                else
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.OtherElementLine, el1));
                }
            }
            // Keeps the element's node offsets for the start node search of the next row.
            return new UlsElementStressLinesData(elementId, elementType, axisSide, elementDissection, elementLineStatus, elementNodeDelta);
        }

        /// <summary>
        /// Codes the edges of an element on the left of the section, with nodes that, when
        /// elementEdge is false, must not lie beyond +tolerance. With tolerance 0.001, NodeA dX =
        /// -0.0005 and NodeB dX = -0.3 give ConnectedToLowerNode, -0.3 with -0.0005 gives
        /// ConnectedToUpperNode, and -0.3 with -0.2 gives OtherElementLine.
        /// </summary>
        private static UlsElementStressLinesData ElementIsConnectedToTheLeft(int elementId, SesamFiniteElementType elementType, UlsThisModelEnums.UlsAxisSide axisSide,
            UlsThisModelEnums.UlsElementDissection elementDissection, List<UlsElementStressLineCoreData> elementLineInformation, List<Point> elementNodeDelta,
            SortedDictionary<int, int> internalExternalNodeMap, double tolerance, bool elementEdge)
        {
            var elementLineStatus = new Dictionary<ElementLine, UlsElementStressLineData>();
            foreach (var el1 in elementLineInformation)
            {
                // The guard names both nodes by external id, and a node without a mapping throws
                // KeyNotFoundException instead.
                if (!elementEdge)
                {
                    // This guard applies only when elementEdge is false. Callers that pass true
                    // (the on-axis-node route) may have nodes on both sides, and those nodes are
                    // then classified by the same thresholds.
                    if (el1.NodeADeltaX > tolerance || el1.NodeBDeltaX > tolerance)
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.ElementIsConnectedToTheLeft -- Cannot happen at this point - one or both nodes are located at the wrong side of the local y-axis (local yz-plane), Node A: " +
                          internalExternalNodeMap[el1.NodeA.Id].ToString(CultureInfo.InvariantCulture) + ", Node A dX : " + 
                          el1.NodeADeltaX.ToString(CultureInfo.InvariantCulture) + ", Node B: " +
                          internalExternalNodeMap[el1.NodeB.Id].ToString(CultureInfo.InvariantCulture) + ", Node B dX : " + 
                          el1.NodeBDeltaX.ToString(CultureInfo.InvariantCulture));
                    }
                }


                // On the left side, any end with dX > -tolerance counts as on the section. With
                // tolerance 0.001, dX = -0.0005 is on the section and dX = -0.002 is off it. When
                // elementEdge is false, the guard above has already thrown for any dX above
                // +tolerance.
                if (el1.NodeADeltaX > -tolerance && el1.NodeBDeltaX > -tolerance)
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.ParallelElementLine, el1));
                }
                else if (el1.NodeADeltaX > -tolerance)
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.ConnectedToLowerNode, el1));
                }
                else if (el1.NodeBDeltaX > -tolerance)
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.ConnectedToUpperNode, el1));
                }
                else
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.OtherElementLine, el1));
                }
            }
            // The result carries the dissection state it was given, unchanged.
            return new UlsElementStressLinesData(elementId, elementType, axisSide, elementDissection, elementLineStatus, elementNodeDelta);
        }

        /// <summary>
        /// Mirror of ElementIsConnectedToTheLeft for an element on the positive side. With
        /// tolerance 0.001, NodeA dX = 0.4 and NodeB dX = 0.0003 give ConnectedToUpperNode, and
        /// 0.0003 with 0.4 gives ConnectedToLowerNode.
        /// </summary>
        private static UlsElementStressLinesData ElementIsConnectedToTheRight(int elementId, SesamFiniteElementType elementType, UlsThisModelEnums.UlsAxisSide axisSide,
            UlsThisModelEnums.UlsElementDissection elementDissection, List<UlsElementStressLineCoreData> elementLineInformation, List<Point> elementNodeDelta,
            SortedDictionary<int, int> internalExternalNodeMap, double tolerance, bool elementEdge)
        {
            var elementLineStatus = new Dictionary<ElementLine, UlsElementStressLineData>();
            foreach (var el1 in elementLineInformation)
            {
                // When elementEdge is false, any end below -tolerance throws, naming both nodes by
                // external id together with their offsets.
                if (!elementEdge)
                {
                    if (el1.NodeADeltaX < -tolerance || el1.NodeBDeltaX < -tolerance)
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.ElementIsConnectedToTheRight -- Cannot happen at this point - one or both nodes are located at the wrong side of the local y-axis (local yz-plane), Node A: " +
                                                                       internalExternalNodeMap[el1.NodeA.Id].ToString(CultureInfo.InvariantCulture) + ", Node A dX : " +
                                                                       el1.NodeADeltaX.ToString(CultureInfo.InvariantCulture) + ", Node B: " +
                                                                       internalExternalNodeMap[el1.NodeB.Id].ToString(CultureInfo.InvariantCulture) + ", Node B dX : " +
                                                                       el1.NodeBDeltaX.ToString(CultureInfo.InvariantCulture));
                    }
                }

                // This mirrors the left-side rule. Any end with dX < +tolerance counts as on the
                // section.
                if (el1.NodeADeltaX < tolerance && el1.NodeBDeltaX < tolerance)
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.ParallelElementLine, el1));
                }
                else if (el1.NodeADeltaX < tolerance)
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.ConnectedToLowerNode, el1));
                }
                else if (el1.NodeBDeltaX < tolerance)
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.ConnectedToUpperNode, el1));
                }
                else
                {
                    elementLineStatus.Add(el1.LineId, new UlsElementStressLineData(ElementLineCode.OtherElementLine, el1));
                }
            }
            // Returned in the same form as the left and dissected results.
            return new UlsElementStressLinesData(elementId, elementType, axisSide, elementDissection, elementLineStatus, elementNodeDelta);
        }

        /// <summary>
        /// Finds the node shared by the first and last connected edges. With entries in edge order,
        /// a tria touched at n1 has edges (n0,n1) and (n1,n2), giving first.B = last.A = n1.
        /// Touched at n0, edges (n0,n1) and (n2,n0) give first.A = last.B = n0. The id list holds
        /// only the first edge.
        /// </summary>
        private static (List<(ElementLine, ElementLineCode)>, List<Point>) EvaluateConnectedToOneElementNode(Dictionary<ElementLine, UlsElementStressLineData> listOfConnectedNodes)
        {
            // Determine common node in the two element lines -- this will be the first reference node ...
            var firstElement = listOfConnectedNodes.First();
            var lastElement = listOfConnectedNodes.Last();
            
            var elementLineIdList = new List<(ElementLine, ElementLineCode)>();
            // Only the first connected edge's id and code are recorded.
            elementLineIdList.Add((firstElement.Key, firstElement.Value.ElementLineCode));

            var pointList = new List<Point>();

            // The common node is the end shared by the two connected edges: either first.A equals
            // last.B, or first.B equals last.A. If neither holds, the list stays empty and the
            // caller throws on the count check.
            if (firstElement.Value.ElementStressLineCoreData.NodeA.Id == lastElement.Value.ElementStressLineCoreData.NodeB.Id)
            {
                pointList.Add(firstElement.Value.ElementStressLineCoreData.NodeA);
            }
            else if (firstElement.Value.ElementStressLineCoreData.NodeB.Id == lastElement.Value.ElementStressLineCoreData.NodeA.Id)
            {
                pointList.Add(firstElement.Value.ElementStressLineCoreData.NodeB);
            }

            // The point list holds one node or none.
            return (elementLineIdList, pointList);
        }

        private static bool ValidElementTypeForCrossSectionConnectedToDiagonal(SesamFiniteElementType elementType)
        {
            // Only the arbitrary quad and tria types are accepted for a diagonal crossing.
            if (elementType == SesamFiniteElementType.QUAD_ARB_8 || elementType == SesamFiniteElementType.QUAD_ARB
                || elementType == SesamFiniteElementType.TRIA_ARB_6 || elementType == SesamFiniteElementType.TRIA_ARB)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Reads the four connected edges of a diagonal crossing and returns the two corner nodes
        /// on the section. For a quad touched at n0 and n2, edges (n0,n1), (n1,n2), (n2,n3) and
        /// (n3,n0) code as lower, upper, lower, upper, and NodeA of the first and third gives n0
        /// and n2. Touched at n1 and n3, the codes run upper, lower, upper, lower, and the second
        /// and fourth give n1 and n3.
        /// </summary>
        private static (List<(ElementLine, ElementLineCode)>, List<Point>) EvaluateConnectedToTwoElementNodes(Dictionary<ElementLine, UlsElementStressLineData> listOfConnectedNodes)
        {
            var temp = listOfConnectedNodes.ToList();
            {
                // Repeats the caller's count check before the four indexed reads.
                if (listOfConnectedNodes.Count != 4)
                {
                    throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.EvaluateConnectedToTwoElementNodes -- Not 4 elements in container, this is illegal - aborts.");
                }

                var type1 = temp[0].Value.ElementLineCode;
                var type2 = temp[1].Value.ElementLineCode;
                var type3 = temp[2].Value.ElementLineCode;
                var type4 = temp[3].Value.ElementLineCode;

                // The four codes are read in the container's enumeration order. Only the two
                // strictly alternating orders are accepted, and the diagonal end points are taken
                // as NodeA of the first and third entries, or of the second and fourth.
                if (type1 == ElementLineCode.ConnectedToLowerNode
                    && type2 == ElementLineCode.ConnectedToUpperNode
                    && type3 == ElementLineCode.ConnectedToLowerNode
                    && type4 == ElementLineCode.ConnectedToUpperNode)
                {
                    var elementLineIdList = new List<(ElementLine, ElementLineCode)>();
                    // This diagonal is recorded under ElementLine.LP with the
                    // ParallelElementDiagonal code.
                    elementLineIdList.Add((ElementLine.LP, ElementLineCode.ParallelElementDiagonal));

                    var pointList = new List<Point>{
                        temp[0].Value.ElementStressLineCoreData.NodeA,
                        temp[2].Value.ElementStressLineCoreData.NodeA
                    };

                    return (elementLineIdList, pointList);
                }

                if (type1 == ElementLineCode.ConnectedToUpperNode
                    && type2 == ElementLineCode.ConnectedToLowerNode
                    && type3 == ElementLineCode.ConnectedToUpperNode
                    && type4 == ElementLineCode.ConnectedToLowerNode)
                {
                    var elementLineIdList = new List<(ElementLine, ElementLineCode)>();
                    // The other diagonal is recorded under ElementLine.UL.
                    elementLineIdList.Add((ElementLine.UL, ElementLineCode.ParallelElementDiagonal));

                    var pointList = new List<Point>{
                        temp[1].Value.ElementStressLineCoreData.NodeA,
                        temp[3].Value.ElementStressLineCoreData.NodeA                
                    };

                    return (elementLineIdList, pointList);
                }

                
                // Any other order of the four codes aborts.
                throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.EvaluateConnectedToTwoElementNodes -- Illegal diagonal connection - aborts.");
            }
        }
        
        /// <summary>
        /// Returns the dissected edge's id and code with both of its ends. It is used for single
        /// and double crossings.
        /// </summary>
        private static (List<(ElementLine, ElementLineCode)>, List<Point>) EvaluateOneDissectedLine(KeyValuePair<ElementLine, UlsElementStressLineData> dissectedData)
        {
            var elementLineIdList = new List<(ElementLine, ElementLineCode)>();
            elementLineIdList.Add((dissectedData.Key, dissectedData.Value.ElementLineCode));
            
            // Both ends of the crossing edge are kept, so stresses can be interpolated at the
            // dissection.
            var pointList = new List<Point>() { dissectedData.Value.ElementStressLineCoreData.NodeA, dissectedData.Value.ElementStressLineCoreData.NodeB };

            return (elementLineIdList, pointList);
        }

        /// <summary>
        /// Collects, for each positive node of an element, its global coordinates and its offsets
        /// from the section point along the local axes. The local points carry the connectivity id,
        /// and the global points carry the coordinate record's Nodeno. Both lists follow the order
        /// of elementNodes and hold one entry per positive id.
        /// </summary>
        private static UlsRowElement GetRowElementComponents(IUlsFemModel femModel,
            int internalElementId, SesamFiniteElementType elementType, SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex, 
            Point crossSectionPoint,
            double[] transformation, List<Point> localAxes, List<int> elementNodes,
            EngineeringTolerances tolerances)
        {
            // Retrieve coordinates of neighbours (quad or tria) and store them in polar coordinates. The axis will depend on the local axis system used.
            var nodeCoordinatesGlobal = new List<Point>();
            var nodeCoordinatesLocal = new List<Point>();
            
            CapacityModelHelpers.GetNeighbourCoordinates(femModel, nodeCoordinatesOnInternalIndex, elementNodes.ToArray());
            
            foreach (var node in elementNodes)
            {
                // Non-positive entries in the connectivity list are skipped and get no
                // coordinates.
                if (node > 0)
                {
                    // A positive id without a coordinate record throws.
                    if (!nodeCoordinatesOnInternalIndex.TryGetValue(node, out var nnn))
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromPlateEntity.GetRowElementComponents -- Node not found in node coordinates, node id: " + node.ToString(CultureInfo.InvariantCulture));
                    }

                    var nodeCoordinateGlobal = new Point(nnn.Nodeno, nnn.Xcoord, nnn.Ycoord, nnn.Zcoord);
                    nodeCoordinatesGlobal.Add(nodeCoordinateGlobal);

                    // The vector from the section point to the node is projected onto the local
                    // axes by the helper.
                    var zeroDelta   = PointAlgorithms.GetVector(crossSectionPoint,          nodeCoordinateGlobal, Point.PointType.ElementEdge);
                    (var delta, var incrementalDelta, var checkComputation) = CapacityModelHelpers.ComputeElementNodeDelta(zeroDelta, localAxes, tolerances.Tolerance);
                    // When the helper reports that the node offset was adjusted, the node is
                    // shifted along the local x-axis. Indices 0, 3 and 6 take the first column of
                    // the 3x3 transformation stored by rows. The offset is then recomputed from
                    // the shifted position.
                    if (checkComputation)
                    {
                        // The original point has been moved ...
                        nodeCoordinateGlobal.UpdatePointWithIncrement(transformation[0]*incrementalDelta[0], transformation[3]*incrementalDelta[0], transformation[6]*incrementalDelta[0]);
                        // ... and then needs to be updated ...
                        var zeroDelta1   = PointAlgorithms.GetVector(crossSectionPoint,          nodeCoordinateGlobal, Point.PointType.ElementEdge);
                        // The recomputed offsets replace the first ones for this node.
                        var temp  = CapacityModelHelpers.ComputeElementNodeDelta(zeroDelta1, localAxes, tolerances.Tolerance);

                        nodeCoordinatesLocal.Add(new Point(node, temp.Item1[0], temp.Item1[1], temp.Item1[2], Point.PointType.Unknown));
                    }
                    else
                    {
                        // nodeCoordinateLocal = nodeCoordinateGlobal - crossSectionPoint projected onto the local axes ...
                        nodeCoordinatesLocal.Add(new Point(node, delta[0], delta[1], delta[2], Point.PointType.Unknown));
                    }
                }
            }

            // The row element keeps the global and local lists side by side for the filter and the
            // side test.
            return new UlsRowElement(internalElementId, elementType, nodeCoordinatesGlobal, nodeCoordinatesLocal);
        }
        
        /// <summary>
        /// Lists each kept first-row element with its internal id, its external id and its row
        /// definition, but only when storeDataInString is true. A missing external id throws.
        /// </summary>
        private static string WriteElementsAtFirstRow(string method, OnAxisSectionInformation nodeId,
            Dictionary<int, UlsRowElementDefinition> elementsAtFirstRow, SortedDictionary<int, int> internalExternalElementMap,
            bool storeDataInString)
        {
            var answer = string.Empty;
            if (storeDataInString)
            {
                // The on-axis node is written by internal id.
                answer += "In method '" + method.ToString(CultureInfo.InvariantCulture) + "' ClosestOnAxisNodeId: " + nodeId.ClosestOnAxisNodeId.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
                foreach (var i in elementsAtFirstRow)
                {
                    answer += "internal element id = " + i.Key.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
                    answer += "external element id = " + internalExternalElementMap[i.Key].ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
                    
                    answer += (UlsRowElementDefinition.ToString(i.Value)).ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
                }
            }

            return answer;
        }
        
        /// <summary>
        /// Always builds the text, while BuildElementLineStatus calls it only when
        /// storeDataInString is true. Each element is written by UlsElementStressLinesData.ToString
        /// with the element map.
        /// </summary>
        private static string WriteElementConnection(string method, OnAxisSectionInformation nodeId, List<UlsElementStressLinesData> elementLineStatus,
                                                     SortedDictionary<int, int> internalExternalElementMap)
        {
            var answer = "In method '" + method.ToString(CultureInfo.InvariantCulture) + "' for on-axis node = " + nodeId.ClosestOnAxisNodeId.ToString(CultureInfo.InvariantCulture);
            answer += Environment.NewLine;
            foreach (var item in elementLineStatus)
            {
                // One line per coded element, in the order of the list.
                answer += (UlsElementStressLinesData.ToString(item, internalExternalElementMap)) + Environment.NewLine;
            }

            return answer;
        }
    }
}
