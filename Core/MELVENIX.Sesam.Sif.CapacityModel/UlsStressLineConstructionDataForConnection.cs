using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.Sif.CapacityModel.UlsThisModelEnums;
using Geometry = MELVENIX.Sesam.Sif.Json.Geometry;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Stress line extraction from connections.
    /// </summary>
    public static class UlsStressLineConstructionDataForConnection
    {
        /// <summary>
        /// Stress line extraction from connection.
        /// </summary>
        /// <param name="standardCheck">if set to <c>true</c> [standard check]. For standard vs special check.</param>
        /// <param name="femModel">The fem model.</param>
        /// <param name="connection">The connection to handle.</param>
        /// <param name="listOfSectionNodes">List of section nodes.</param>
        /// <param name="sortedPlateGeometryOnPlateIndex">Sorted list of plate geometries.</param>
        /// <param name="listOfPlateAdjacencyLists">The plate adjacency lists.</param>
        /// <param name="listOfStiffenerAdjacencyLists">The stiffener adjacency lists.</param>
        /// <param name="transformations">The transformations.</param>
        /// <param name="nodeCoordinatesOnInternalIndex">The node coordinates on internal index.</param>
        /// <param name="listOfElementSpecificationsForEntities">The element specifications for the entities.</param>
        /// <param name="internalExternalElementMap">Map between internal and external element numbers.</param>
        /// <param name="internalExternalNodeMap">Map between internal and external node numbers.</param>
        /// <param name="onAxisNodeMarker">The on axis node marker.</param>
        /// <param name="tolerances">The tolerances.</param>
        /// <param name="elementLineAndDissection">if set to <c>true</c> [element line and dissection].</param>
        /// <param name="sesamCoreUlsWarning">The sesam core uls warning.</param>
        /// <param name="controlOptionSettings">The control option settings.</param>
        /// <param name="storeDataInString">if set to <c>true</c> [store data in string].</param>
        /// <returns> Dictionary of sif index to stress line extraction data.</returns>
        /// <exception cref="SesamCoreUlsCapacityModelException">Some kind of error in input.</exception>
        /// <exception cref="SesamCoreException">Conflict in specification of On Axis Node.</exception>
        public static (Dictionary<ISifIndex, UlsStressExtractionLineData>, string) Get(
        bool standardCheck,
        IUlsFemModel femModel,
        EntConnection connection,
        List<OnAxisSectionInformation> listOfSectionNodes,
        SortedDictionary<int, Geometry> sortedPlateGeometryOnPlateIndex,
        SortedDictionary<int, UlsFeAdjacencyData> listOfPlateAdjacencyLists,
        SortedDictionary<int, UlsFeAdjacencyData> listOfStiffenerAdjacencyLists,
        SortedDictionary<int, double[]> transformations,
        SortedDictionary<int, Gcoord> nodeCoordinatesOnInternalIndex,
        SortedDictionary<int, Gelmnt1> listOfElementSpecificationsForEntities,
        SortedDictionary<int, int> internalExternalElementMap,
        SortedDictionary<int, int> internalExternalNodeMap,
        SortedSet<int> onAxisNodeMarker,
        EngineeringTolerances tolerances,
        bool elementLineAndDissection,
        SesamCoreUlsWarning sesamCoreUlsWarning,
        UlsControlOptionSettings controlOptionSettings,
        bool storeDataInString)
        {
            // Text from plate entities is appended only when storeDataInString asks the callee to
            // produce it.
            string stressExtractionLineConstructionData = string.Empty;
            SortedSet<int> allAxisNodesWithPossibleError = new SortedSet<int>();
            // On-axis coordinates are filled in before any entity is processed, because line
            // construction reads them.
            CapacityModelHelpers.GetOnAxisCoordinates(femModel, listOfSectionNodes, nodeCoordinatesOnInternalIndex);
            Dictionary<ISifIndex, Dictionary<UlsAxisSide, UlsElementStressExtractionSideData>> allStressLines = new Dictionary<ISifIndex, Dictionary<UlsAxisSide, UlsElementStressExtractionSideData>>();

            // The entity list and the type list are indexed together and must have the same
            // length.
            for(int i = 0; i < connection.Entities.Count; i++)
            {
                if(connection.EntityTypes[i] == EntEntityType.Plate)
                {
                    int plateId = connection.Entities[i];
                    // Throws if the plate has no adjacency data or geometry entry.
                    UlsFeAdjacencyData feAdjacencyData = listOfPlateAdjacencyLists[plateId];
                    Geometry geometry = sortedPlateGeometryOnPlateIndex[plateId];
                    if(elementLineAndDissection)
                    {
                        stressExtractionLineConstructionData +=
                        UlsStressLineConstructionDataFromPlateEntity.GetElementLineAndDissection(
                                standardCheck, allStressLines, geometry, feAdjacencyData,
                                femModel, listOfSectionNodes, transformations, nodeCoordinatesOnInternalIndex,
                                listOfElementSpecificationsForEntities, internalExternalElementMap, internalExternalNodeMap,
                                onAxisNodeMarker, tolerances, sesamCoreUlsWarning, controlOptionSettings, storeDataInString);
                    }
                    else
                    {
                        stressExtractionLineConstructionData +=
                        UlsStressLineConstructionDataFromPlateEntity.GetDissection(
                                allStressLines, feAdjacencyData, femModel, listOfSectionNodes,
                                transformations, nodeCoordinatesOnInternalIndex,
                                listOfElementSpecificationsForEntities, internalExternalElementMap, internalExternalNodeMap,
                                onAxisNodeMarker, tolerances, storeDataInString);
                    }
                }
                else if(connection.EntityTypes[i] == EntEntityType.Stiffener)
                {
                    // Stiffeners whose elements fail the beam-only check are skipped instead of
                    // aborting the whole connection.
                    UlsFeAdjacencyData feAdjacencyData = listOfStiffenerAdjacencyLists[connection.Entities[i]];
                    if(CapacityModelHelpers.OnlyBeamElementsAreSupported(feAdjacencyData, listOfElementSpecificationsForEntities,
                        internalExternalElementMap, "UlsStressLineConstructionDataForConnection.OnlyBeamElementsAreSupported"))
                    {
                        // The string is passed by value, so text built for stiffeners is not added
                        // to the returned construction data.
                        UlsStressLineConstructionDataFromStiffenerEntity.Get(allStressLines, feAdjacencyData,
                        femModel, listOfSectionNodes, transformations, nodeCoordinatesOnInternalIndex,
                        listOfElementSpecificationsForEntities, internalExternalElementMap, internalExternalNodeMap,
                        onAxisNodeMarker, allAxisNodesWithPossibleError, tolerances, stressExtractionLineConstructionData, false);
                    }
                }
            }
            // Per-side line data collected across all entities is wrapped per sif index; the
            // callees add every entry to the shared dictionary.
            Dictionary<ISifIndex, UlsStressExtractionLineData> ulsStressExtractionDataOnEntities =
                                        new Dictionary<ISifIndex, UlsStressExtractionLineData>();
            foreach(KeyValuePair<ISifIndex, Dictionary<UlsAxisSide, UlsElementStressExtractionSideData>> entry in allStressLines)
            {
                ulsStressExtractionDataOnEntities.Add(entry.Key, new UlsStressExtractionLineData(entry.Value));
            }
            return (ulsStressExtractionDataOnEntities, stressExtractionLineConstructionData);
        }
    }
}
