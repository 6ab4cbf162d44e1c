/*
 * Builds, for each on-axis section position of a stiffener, the beam-element data needed to
 * extract stresses at that section. Get walks the section entries. For each one it takes the
 * section's transformation and cross-section point, then finds the beam elements attached to the
 * closest on-axis node. ComputeElementStressExtractionData filters those elements by type.
 * BeamElementDissectionData projects each element's end nodes into the section's local frame, and
 * BeamElementLineAndCode classifies from the local-X components whether the element touches or
 * crosses the section. Results go into the shared index-to-side dictionary, one OnAxis entry per
 * section key.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.Sif.FiniteElement.Model;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Graph;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Stateless: Get adds entries only to elementStressExtractionIndexAndSideData and reads every
    /// other collection it is given.
    /// </summary>
    public static class UlsStressLineConstructionDataFromStiffenerEntity
    {
        /// <summary>Method that sets up stress line data at each on axis section position.</summary>
        public static void Get(Dictionary<ISifIndex, Dictionary<UlsThisModelEnums.UlsAxisSide, UlsElementStressExtractionSideData>> elementStressExtractionIndexAndSideData,
                               UlsFeAdjacencyData stiffenerAdjacency,
                               IUlsFemModel femModel,
                               List<OnAxisSectionInformation> listOfSectionNodes,
                               SortedDictionary<int, double[]> transformations,
                               SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex,
                               SortedDictionary<int, Gelmnt1> listOfElementSpecificationsForEntities,
                               SortedDictionary<int, int> internalExternalElementMap,
                               SortedDictionary<int, int> internalExternalNodeMap,
                               SortedSet<int> nodeMarker,
                               SortedSet<int> elementMarker,
                               EngineeringTolerances tolerances,
                               string storedData,
                               bool storeDataInString)
        {
            // Each entry yields exactly one OnAxis side entry, keyed by its section identifier and
            // closest on-axis node.
            foreach (OnAxisSectionInformation entry in listOfSectionNodes)
            {
                // Holds at most one level: it is filled only when the node has adjacency data, and
                // otherwise it is stored empty.
                List<UlsElementStressExtractionLevelData> onAxisStressLineData = new();

                // The indexer throws KeyNotFoundException when the transformation node has no
                // stored transformation.
                double[] transformation = transformations[entry.OnAxisTransformationNode];

                // Only the point (Item2) of the returned tuple is used; it is the origin that
                // element node positions are measured from.
                Point crossSectionPointOnAxis = CapacityModelHelpers.GetCrossSectionPoint(entry, nodeCoordinatesOnInternalIndex, transformation, tolerances.Tolerance).Item2;

                // Downstream code reads these by index 0..2, and the component along axis 0 alone
                // decides how an element meets the section.
                List<Point> localAxesOnSection = CapacityModelHelpers.GetLocalAxes(transformation);

                // The vertex's Neighbours are the internal element indices examined for this
                // section.
                if (stiffenerAdjacency.NodeElementConnectivity.TryGetValue(entry.ClosestOnAxisNodeId, out Vertex? nv))
                {
                    ComputeElementStressExtractionData(onAxisStressLineData, UlsThisModelEnums.UlsAxisSide.OnAxis, crossSectionPointOnAxis, localAxesOnSection,
                        nv.Neighbours, nodeCoordinatesOnInternalIndex, listOfElementSpecificationsForEntities, internalExternalElementMap,
                        tolerances.Tolerance);
                }
                else
                {
                    // With no adjacency, the section still gets an OnAxis entry holding an empty
                    // list; the message names the node by its external number.
                    if (storeDataInString)
                        storedData += "UlsStressLineConstructionDataFromStiffenerEntity.Get -- No on-axis beam element for on-axis node = " + internalExternalNodeMap[entry.ClosestOnAxisNodeId].ToString(CultureInfo.InvariantCulture) + System.Environment.NewLine;
                }

                // Two entries with the same section identifier and closest node map to the same
                // key and therefore to the same inner dictionary.
                ISifIndex elementStressExtractionIndex = SifIndexFactory.Create(entry.SectionIdentifier, entry.ClosestOnAxisNodeId);

                // The inner side dictionary is created on first use so that later sides for the
                // same key can share it.
                if (!elementStressExtractionIndexAndSideData.TryGetValue(elementStressExtractionIndex, out var elementStressExtractionSideData))
                {
                    elementStressExtractionSideData = [];

                    elementStressExtractionIndexAndSideData.Add(elementStressExtractionIndex, elementStressExtractionSideData);
                }

                // Only the OnAxis slot is written here, and a repeated key throws instead of
                // overwriting the earlier result.
                if (!elementStressExtractionSideData.ContainsKey(UlsThisModelEnums.UlsAxisSide.OnAxis))
                {
                    elementStressExtractionSideData.Add(UlsThisModelEnums.UlsAxisSide.OnAxis, new UlsElementStressExtractionSideData(crossSectionPointOnAxis, onAxisStressLineData));
                }
                else
                {
                    throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromStiffenerEntity.Get -- On axis information cannot be duplicated.");
                }
            }
        }

        private static void ComputeElementStressExtractionData(List<UlsElementStressExtractionLevelData> allElementStressExtractionData,
                                                               UlsThisModelEnums.UlsAxisSide axisSide,
                                                               Point crossSectionPoint,
                                                               List<Point> localAxes,
                                                               List<int> listOfBeamElements,
                                                               SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex,
                                                               SortedDictionary<int, Gelmnt1> listOfElementSpecificationsForEntities,
                                                               SortedDictionary<int, int> internalExternalElementMap,
                                                               double tolerance)
        {
            // Collects the accepted beam results that together form this single level.
            List<UlsElementStressExtractionData> dissectionData = [];

            foreach (var elementIndex in listOfBeamElements)
            {
                // Every neighbour must have a specification; a missing one aborts, and the error
                // reports the external element number.
                if (listOfElementSpecificationsForEntities.TryGetValue(elementIndex, out Gelmnt1? elementSpecification))
                {
                    // Only BEAS and BTSS elements are dissected, and neighbours of other types are
                    // skipped without error.
                    if (elementSpecification.SesamFiniteElementType == CoreDefinitions.SesamFiniteElementType.BEAS ||
                       elementSpecification.SesamFiniteElementType == CoreDefinitions.SesamFiniteElementType.BTSS)
                    {
                        UlsElementStressExtractionData beamElementDissectionData = BeamElementDissectionData(crossSectionPoint, axisSide, localAxes, elementSpecification, nodeCoordinatesOnInternalIndex, tolerance);

                        // Touching and crossing elements are kept and NotDefined (element entirely
                        // to one side) is dropped; any other classification is treated as a data
                        // error.
                        if (beamElementDissectionData.ElementStressExtraction == UlsThisModelEnums.UlsElementStressExtraction.ConnectedToOneNode ||
                            beamElementDissectionData.ElementStressExtraction == UlsThisModelEnums.UlsElementStressExtraction.ConnectedBetweenTwoNodes)
                        {
                            dissectionData.Add(beamElementDissectionData);
                        }
                        else if (beamElementDissectionData.ElementStressExtraction != UlsThisModelEnums.UlsElementStressExtraction.NotDefined)
                        {
                            throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromStiffenerEntity.StiffenerEntity -- Tolerance problems or corrupt data structures, ElementId = " + elementSpecification.Elnox.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
                else
                {
                    throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromStiffenerEntity.StiffenerEntity -- No element specification for element, ElementId = " + internalExternalElementMap[elementIndex].ToString(CultureInfo.InvariantCulture));
                }
            }
            // One level is appended even when no element qualified, so the caller always sees
            // exactly one level per call.
            allElementStressExtractionData.Add(new UlsElementStressExtractionLevelData(dissectionData));
        }

        /// <summary>
        /// Measures both end nodes of a beam relative to the cross-section point, expresses them in
        /// the section's local axes and classifies the result.
        /// </summary>
        private static UlsElementStressExtractionData BeamElementDissectionData(Point crossSectionPoint,
                                                                                UlsThisModelEnums.UlsAxisSide axisSide,
                                                                                List<Point> localAxes,
                                                                                Gelmnt1 elementSpecification,
                                                                                SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex,
                                                                                double tolerance)
        {
            // Only the first and last entries of Nodin are used, so any intermediate nodes play no
            // part in the classification.
            int elementNode1 = elementSpecification.Nodin.First();
            int elementNode2 = elementSpecification.Nodin.Last();

            if (!nodeCoordinatesOnInternalIndex.TryGetValue(elementNode1, out Gcoord? node1) ||
                !nodeCoordinatesOnInternalIndex.TryGetValue(elementNode2, out Gcoord? node2))
            {
                throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromStiffenerEntity.BeamElementDissectionData -- Node coordinates not found for element, ElementId = " + elementSpecification.Elnox.ToString(CultureInfo.InvariantCulture));
            }

            Point node1Pt = new(node1.Nodeno, node1.Xcoord, node1.Ycoord, node1.Zcoord);
            Point node2Pt = new(node2.Nodeno, node2.Xcoord, node2.Ycoord, node2.Zcoord);

            // Rejects degenerate elements whose end nodes coincide within tolerance before they
            // are classified.
            if (PointAlgorithms.Length(node1Pt, node2Pt) < tolerance)
            {
                throw new SesamCoreUlsCapacityModelException("UlsStressLineConstructionDataFromStiffenerEntity.BeamElementDissectionData -- Length of element shorter than the tolerance, ElementId = " + elementSpecification.Elnox.ToString(CultureInfo.InvariantCulture));
            }

            // Each end node's offset from the cross-section point, still in global coordinates.
            Point node1Delta = PointAlgorithms.GetVector(crossSectionPoint, node1Pt, Point.PointType.Position);
            Point node2Delta = PointAlgorithms.GetVector(crossSectionPoint, node2Pt, Point.PointType.Position);

            // The dot products with local axes 0, 1 and 2 become the X, Y and Z of a vector that
            // keeps the node id.
            Point point1Delta = new(node1Pt.Id, PointAlgorithms.DotProduct(node1Delta, localAxes[0]), PointAlgorithms.DotProduct(node1Delta, localAxes[1]), PointAlgorithms.DotProduct(node1Delta, localAxes[2]), Point.PointType.Vector);
            Point point2Delta = new(node2Pt.Id, PointAlgorithms.DotProduct(node2Delta, localAxes[0]), PointAlgorithms.DotProduct(node2Delta, localAxes[1]), PointAlgorithms.DotProduct(node2Delta, localAxes[2]), Point.PointType.Vector);

            (UlsThisModelEnums.UlsElementStressExtraction stressExtraction, List<(CoreDefinitions.ElementLine elementLine, CoreDefinitions.ElementLineCode elementLineCode)> elementLine) = BeamElementLineAndCode(point1Delta, point2Delta, tolerance);

            // The deltas are stored in node order 1, 2; the same list is also passed on as the
            // result's ElementNodeDelta.
            UlsElementStressExtractionItemData extractionItem = new(elementLine, [point1Delta, point2Delta]);

            return new UlsElementStressExtractionData(elementSpecification.Elno, axisSide, elementSpecification.SesamFiniteElementType, stressExtraction, [extractionItem], extractionItem.ElementNodeDelta);
        }

        /// <summary>
        /// Decides from the local-X components alone how the element meets the section plane. The
        /// order of the tests sets precedence.
        /// </summary>
        private static (UlsThisModelEnums.UlsElementStressExtraction stressExtraction, List<(CoreDefinitions.ElementLine elementLine,
                                CoreDefinitions.ElementLineCode elementLineCode)> elementLine) BeamElementLineAndCode(Point point1Delta,
                                                                                                                       Point point2Delta,
                                                                                                                       double tolerance)
        {
            // Always receives exactly one pair, so callers get a single-element list in every
            // branch.
            List<(CoreDefinitions.ElementLine elementLine, CoreDefinitions.ElementLineCode elementLineCode)> elementLine = [];

            // Node 1 is tested first, so when both X components are within tolerance of zero, IJ
            // wins over JI.
            if (System.Math.Abs(point1Delta.X) < tolerance)
            {
                elementLine.Add((CoreDefinitions.ElementLine.Line1, CoreDefinitions.ElementLineCode.IJ));
                return (UlsThisModelEnums.UlsElementStressExtraction.ConnectedToOneNode, elementLine);
            }
            else if (System.Math.Abs(point2Delta.X) < tolerance)
            {
                // Node 2 lies on the section while node 1 does not.
                elementLine.Add((CoreDefinitions.ElementLine.Line1, CoreDefinitions.ElementLineCode.JI));
                return (UlsThisModelEnums.UlsElementStressExtraction.ConnectedToOneNode, elementLine);
            }
            else if (point1Delta.X <= -tolerance && tolerance <= point2Delta.X)
            {
                // The nodes straddle the section with node 1 behind it. For example, with
                // tolerance 0.01, X1 = -0.4 and X2 = 0.6 give I25P75.
                elementLine.Add((CoreDefinitions.ElementLine.Line1, CoreDefinitions.ElementLineCode.I25P75));
                return (UlsThisModelEnums.UlsElementStressExtraction.ConnectedBetweenTwoNodes, elementLine);
            }
            else if (point2Delta.X <= -tolerance && tolerance <= point1Delta.X)
            {
                // Same straddle with the node order reversed, e.g. X1 = 0.6 and X2 = -0.4 gives
                // J25P75.
                elementLine.Add((CoreDefinitions.ElementLine.Line1, CoreDefinitions.ElementLineCode.J25P75));
                return (UlsThisModelEnums.UlsElementStressExtraction.ConnectedBetweenTwoNodes, elementLine);
            }
            else
            {
                // Reached only when both X components are at least tolerance from zero on the same
                // side (e.g. 0.3 and 0.8), so the element does not meet the section.
                elementLine.Add((CoreDefinitions.ElementLine.Unknown, CoreDefinitions.ElementLineCode.Unknown));
                return (UlsThisModelEnums.UlsElementStressExtraction.NotDefined, elementLine);
            }
        }
    }
}
