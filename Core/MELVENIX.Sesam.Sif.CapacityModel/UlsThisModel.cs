using System.Globalization;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.Sif.Engineering;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.Sif.CapacityModel.UlsThisModelEnums;
using Geometry = MELVENIX.Sesam.Sif.Json.Geometry;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Ultimate Limit State (ULS) Model
/// </summary>
public class UlsThisModel : IUlsThisModel, IDisposable, IUlsThisModelDebugInfo
{
    /// <summary>
    /// UlsThisModel constructor
    /// </summary>
    public UlsThisModel(
        UlsAnalysisOptionSettings analysisOptionSettings,
        EntSGCMn capacityModel,
        ISestraResultQuery sestraResultQuery,
        IUlsFemModel femModel,
        EngineeringTolerances tolerances,
        UlsControlOptionSettings controlOptionSettings
        )
    {
        this.ControlOptionSettings = controlOptionSettings;

        _isConnectionOnAxisSectionInformationSet = false;

        Tolerances = tolerances;

        CheckForUlsAnalysisWarning = string.Empty;

        CapacityModel = capacityModel;
        SestraResultQuery = sestraResultQuery;
        FemModel = femModel;

        ElementSide = CoreDefinitions.ElementSide.ProjectionOnElementCenterLine;
        
        // Element lines are used unless Dissection is selected, so any other extraction type falls
        // back to element lines.
        _elementLineAndDissection = true;
        if (analysisOptionSettings.UlsStressExtraction == UlsStressExtractionType.Dissection)
        {
            _elementLineAndDissection = false;
        }

        // Only Simplified switches to the simplified check, and any other value gives the standard
        // check.
        _standardOrSimplifiedCheck = true;
        if (analysisOptionSettings.UlsCheck == UlsCheckType.Simplified)
        {
            _standardOrSimplifiedCheck = false;
        }

        // compute maps from connection node id to finite element node id, and from finite element node id to connection node id
        (Dictionary<int, int> connectionNodeIdToFiniteElementNodeIdMap, Dictionary<int, int> finiteElementNodeIdToConnectionNodeIdMap) = UlsThisModelStatic.GetIndexMaps(CapacityModel);

        // compute maps from internal to external element and node ids
        string importWarning;
        (
           ExternalInternalNodeMap, 
           InternalExternalNodeMap, 
           ExternalInternalElementMap, 
           InternalExternalElementMap, 
           importWarning,
           _
        ) = UlsThisModelStatic.ComputeLocalElementAndNodeMaps(
           CapacityModel, 
           FemModel, 
           connectionNodeIdToFiniteElementNodeIdMap, 
           finiteElementNodeIdToConnectionNodeIdMap);

        // Import warnings abort construction only when ThrowForWarnings is Yes. Otherwise they are
        // ignored here and not added to CheckForUlsAnalysisWarning.
        if (controlOptionSettings.ThrowForWarnings == UlsThrowForWarnings.Yes
            && importWarning != string.Empty)
        {
            throw new SesamCoreUlsCapacityModelException("UlsThisModel -- Error: " + 
                                     importWarning.ToString(CultureInfo.InvariantCulture));
        }

        // compute the element specification sorted on internal element id
        string importElementTopologyWarning;
        (SortedElementSpecificationsOnInternalIndex, importElementTopologyWarning) = UlsThisModelStatic.ComputeSortedElementSpecifications(CapacityModel, FemModel, ExternalInternalElementMap);

        if (controlOptionSettings.ThrowForWarnings == UlsThrowForWarnings.Yes
            && importElementTopologyWarning != string.Empty)
        {
            throw new SesamCoreUlsCapacityModelException("UlsThisModel -- Error: " + 
                                     importElementTopologyWarning.ToString(CultureInfo.InvariantCulture));
        }

        // compute both the sorted plate and stiffener adjacency lists sorted on the plate and stiffener indexes, respectively
        SortedPlateAdjacencyOnPlateIndex = UlsFeAdjacencyDataAlgorithms.ComputePlateAdjacencyLists(CapacityModel, SortedElementSpecificationsOnInternalIndex, ExternalInternalElementMap);
        // The stiffener adjacency must exist before the node maps are completed, and it feeds the
        // distance and line construction later on.
        _sortedStiffenerAdjacencyOnStiffenerIndex = UlsFeAdjacencyDataAlgorithms.ComputeStiffenerAdjacencyLists(CapacityModel, SortedElementSpecificationsOnInternalIndex, ExternalInternalElementMap);

        // complete the local maps for external and internal element and node ids
        UlsThisModelStatic.CompleteLocalNodeMaps(ExternalInternalNodeMap, InternalExternalNodeMap, FemModel, SortedPlateAdjacencyOnPlateIndex);
        UlsThisModelStatic.CompleteLocalNodeMaps(ExternalInternalNodeMap, InternalExternalNodeMap, FemModel, _sortedStiffenerAdjacencyOnStiffenerIndex);

        // This runs only when the option is explicitly Yes, as a debugging aid.
        if (controlOptionSettings.PerformRpc201TopologyCheck == UlsPerformRpc201TopologyCheck.Yes)
        {
            // do NOT perform this check -- use for debugging only
            UlsThisModelStatic.TopologicalVerification(CapacityModel, SortedPlateAdjacencyOnPlateIndex, _sortedStiffenerAdjacencyOnStiffenerIndex, ExternalInternalElementMap, ExternalInternalNodeMap);
        }

        // compute the on axis transformations for the connection nodes
        OnAxisTransformations = UlsThisModelStatic.GetOnAxisTransformations(CapacityModel, ExternalInternalNodeMap);

        // compute the internal node ids and coordinates of the on axis nodes
        var onAxisNodeIdsAndCoordinates = UlsThisModelStatic.GetInternalIdsAndCoordinatesForOnAxisNodes(CapacityModel, FemModel, ExternalInternalNodeMap);

        // compute the node distances for all connection nodes relative to a point on the relevant connection axis
        string importDistanceWarning;
        string importFormatWarning;
        (ConnectionNodeDistances, importDistanceWarning, importFormatWarning) = UlsThisModelStatic.ComputeOnAxisNodeDistances
            (CapacityModel,
             FemModel,
             onAxisNodeIdsAndCoordinates,
             OnAxisTransformations,
             _sortedStiffenerAdjacencyOnStiffenerIndex,
             SortedElementSpecificationsOnInternalIndex,
             Tolerances,
             ControlOptionSettings,
             InternalExternalNodeMap,
             ExternalInternalElementMap,
             InternalExternalElementMap
            );

        // Format and distance warnings are always collected, never thrown, and joined with a
        // newline only when both are present.
        if (importFormatWarning != string.Empty)
        {
            CheckForUlsAnalysisWarning += importFormatWarning.ToString(CultureInfo.InvariantCulture);
        }

        if (importDistanceWarning != string.Empty)
        {
            if (importFormatWarning != string.Empty)
            {
                CheckForUlsAnalysisWarning += System.Environment.NewLine;
            }

            CheckForUlsAnalysisWarning += importDistanceWarning.ToString(CultureInfo.InvariantCulture);
        }

        // compute the node coordinates
        string importNodeWarning;
        (SortedNodeCoordinatesOnInternalIndex, importNodeWarning) = UlsThisModelStatic.InitializeNodeCoordinatesOnInternalIndex(onAxisNodeIdsAndCoordinates);

        // This check uses the property and not the parameter, but it reads the same settings
        // object set earlier.
        if (ControlOptionSettings.ThrowForWarnings == UlsThrowForWarnings.Yes
            && importNodeWarning != string.Empty)
        {
            throw new SesamCoreUlsCapacityModelException("UlsThisModel -- Error: " + 
                                     importNodeWarning.ToString(CultureInfo.InvariantCulture));
        }

        // This is a separate copy, so later changes to SortedNodeCoordinatesOnInternalIndex do not
        // show in it.
        OnAxisNodeCoordinatesOnInternalIndex =
                                                    new SortedDictionary<int, Gcoord>
                                                           (SortedNodeCoordinatesOnInternalIndex);

        // compute the sorted plate geometry and the sorted connection geometry entity locations
        SortedPlateGeometryOnPlateIndex = UlsThisModelStatic.GetSortedPlateGeometryOnPlateIndex(CapacityModel);
        SortedConnectionGeometryEntityLocation = 
            UlsThisModelStatic.GetSortedConnectionGeometryEntityLocation(
                CapacityModel, 
                FemModel, 
                OnAxisTransformations, 
                SortedPlateAdjacencyOnPlateIndex, 
                SortedNodeCoordinatesOnInternalIndex, 
                SortedElementSpecificationsOnInternalIndex, 
                ExternalInternalNodeMap);

        // This must come last, because it uses every map built above. Debug text is stored only
        // when WriteDebugInfo is No, the reverse of what the flag name suggests.
        GetResultPoints = ComputeResultPoints(_standardOrSimplifiedCheck,
                                              ControlOptionSettings.WriteDebugInfo == UlsWriteDebugInfo.No);
    }

    /// <summary>
    /// The Element Side that is assumed in the construction of the stress extraction lines
    /// </summary>
    public CoreDefinitions.ElementSide ElementSide { get; }

    /// <summary>
    /// src: external element id (Finite Element model) --> tgt: internal element id
    /// </summary>
    public SortedDictionary<int, int> ExternalInternalElementMap { get; }

    /// <summary>
    /// src: internal element id --> tgt: external element id (Finite Element model)
    /// </summary>
    public SortedDictionary<int, int> InternalExternalElementMap { get; }

    /// <summary>
    /// src: external node id (Finite Element model) --> tgt: internal node id
    /// </summary>
    public SortedDictionary<int, int> ExternalInternalNodeMap { get; }

    /// <summary>
    /// src: internal node id --> tgt: external node id (Finite Element model)
    /// </summary>
    public SortedDictionary<int, int> InternalExternalNodeMap { get; }

    /// <summary>
    /// Distances of the connection nodes relative to a point on the connection axis
    /// </summary>
    public SortedDictionary<int, List<OnAxisInformation>> ConnectionNodeDistances { get; }

    /// <summary>
    /// The Sesam Sif capacity model
    /// </summary>
    public EntSGCMn CapacityModel { get; }

    /// <summary>
    /// Sestra result reader interface
    /// </summary>
    public ISestraResultQuery SestraResultQuery { get; }
     
    /// <summary>
    /// Finite Element (FE) model interface
    /// </summary>
    public IUlsFemModel FemModel { get; }

    /// <summary>
    /// Engineering tolerances for data comparison tests
    /// </summary>
    public EngineeringTolerances Tolerances { get; }

    /// <summary>
    /// A debuging string that can be copied out for debuging purposes.
    /// </summary>
    public string UlsDebugInfo { get; private set; } = string.Empty;

    /// <summary>
    /// A debuging string that can be copied out for debuging purposes.
    /// </summary>
    public string UlsFiniteElementStresses { get; private set; } = string.Empty;
    
    /// <summary>
    /// A debuging string that can be copied out for debuging purposes.
    /// </summary>
    public string UlsTransformedFiniteElementStresses { get; private set; } = string.Empty;

    /// <summary>
    /// auto property CheckForUlsAnalysisWarning gets selected warning message, if any, otherwise string.Empty
    /// </summary>
    public string CheckForUlsAnalysisWarning { get; private set; }

    /// <summary>
    /// auto property ControlOptionSettings gets selected control option settings 
    /// </summary>
    public UlsControlOptionSettings ControlOptionSettings { get; }

    /// <summary>
    /// auto property OnAxisTransformations gets a transformation for each od the on axis nodes for all connections
    /// </summary>
    public SortedDictionary<int, SortedDictionary<int, double[]>> OnAxisTransformations { get; }

    /// <summary>
    /// auto property SortedElementSpecificationsOnInternalIndex gets the SortedElementSpecifications sorted on the internal element ids
    /// </summary>
    public SortedDictionary<int, Gelmnt1> SortedElementSpecificationsOnInternalIndex { get; }
    
    /// <summary>
    /// auto property SortedPlateAdjacencyOnPlateIndex gets the plate adjacency lists sorted on the plate indices
    /// </summary>
    public SortedDictionary<int, UlsFeAdjacencyData> SortedPlateAdjacencyOnPlateIndex { get; }
    
    /// <summary>
    /// auto property SortedPlateGeometryOnPlateIndex gets the plate geometry lists sorted on the plate indices
    /// </summary>
    public SortedDictionary<int, Geometry> SortedPlateGeometryOnPlateIndex { get; }
    
    /// <summary>
    /// auto property _sortedConnectionGeometryEntityLocation gets the sorted connection geometry entity locations
    /// </summary>
    public SortedDictionary<int, SortedDictionary<UlsAxisSide, int>> SortedConnectionGeometryEntityLocation { get; }

    /// <summary>
    /// auto property _sortedNodeCoordinatesOnInternalIndex gets the sorted node coordinates 
    /// </summary>
    public SortedDictionary<int, Gcoord> SortedNodeCoordinatesOnInternalIndex { get; }


    /// <summary>
    /// Extract the stress extraction lines and corresponding internal element levels to be used for computing the stress components
    /// </summary>
    /// <param name="connection">connection to get the stress extraction lines for</param>
    /// <param name="standardCheck">is standard check or not</param>
    /// <returns>Dictionary(connectionId, Dictionary(sectionLocationDistance, List(connectionLineAndElement-Levels)))</returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="SesamCoreUlsCapacityModelException"></exception>
    public Dictionary<int, List<UlsStressExtractionLineAndElementLevels>> GetStressLines(EntConnection connection, bool standardCheck)
    {
        // get the transformation matrices indexed on the external node, i.e., OnAxisTransformation[ExternalId]
        SortedDictionary<int, double[]> onAxisTransformationsOnInternalIndex = OnAxisTransformations[connection.Id];

        // get the section locations 
        List<OnAxisSectionInformation> onAxisSectionInformation = GetCrossSectionLocations(connection.Id, connection.FiniteElementNodes, standardCheck);

        // get the node ids that will be used to define the elememnts
        SortedSet<int> externalNodeIds = new SortedSet<int>();

        // The set is named for external ids but is filled through ExternalInternalNodeMap, so it
        // holds the mapped values. A connection node missing from the map throws
        // KeyNotFoundException.
        foreach(int node in connection.FiniteElementNodes)
        {
            externalNodeIds.Add(ExternalInternalNodeMap[node]);
        }

        return 
            UlsOnAxisNodeStressExtractionLinesAndElementLevels.Compute(
                FemModel,
                connection,
                onAxisSectionInformation,
                SortedPlateGeometryOnPlateIndex,
                SortedPlateAdjacencyOnPlateIndex,
                onAxisTransformationsOnInternalIndex,
                SortedNodeCoordinatesOnInternalIndex,
                SortedElementSpecificationsOnInternalIndex,
                externalNodeIds,
                InternalExternalNodeMap,
                InternalExternalElementMap,
                Tolerances,
                ControlOptionSettings);
    }

    /// <summary>
    /// Get the stress lines and element levels for all connections
    /// </summary>
    /// <param name="standardCheck">is standard check or not</param>
    /// <returns>Dictionary(ConnectionId, Dictionary(ConnectionLineOnAxisDistance, List(ConnectionLine and element levels )))</returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="SesamCoreUlsCapacityModelException"></exception>
    public SortedDictionary<int, Dictionary<int, List<UlsStressExtractionLineAndElementLevels>>> GetConnectionStressLinesAndElementLevels(bool standardCheck)
    {
        // define the connection stress lines dictionary (to be filled in below)
        SortedDictionary<int, Dictionary<int, List<UlsStressExtractionLineAndElementLevels>>> connectionStressLines = new SortedDictionary<int, Dictionary<int, List<UlsStressExtractionLineAndElementLevels>>>();
        
        // fill the dictionary
        foreach (EntConnection connection in CapacityModel.Connections)
        {
            // get and insert the stress lines for the connection
            Dictionary<int, List<UlsStressExtractionLineAndElementLevels>> stressLines = GetStressLines(connection, standardCheck);
            // Add throws on a duplicate connection id.
            connectionStressLines.Add(connection.Id, stressLines);
        }

        return connectionStressLines;
    }

    /// <summary>
    /// auto property ConnectionOnAxisSectionInformation gets information for each connection section (cutting planes)
    /// </summary>
    public SortedDictionary<int, SortedDictionary<ISifIndex, OnAxisSectionInformation>> ConnectionOnAxisSectionInformation
    {
        get
        {
            // Reading this before any call to GetStressExtractionLineData (the constructor makes
            // one through ComputeResultPoints) throws and does not return null.
            if (_isConnectionOnAxisSectionInformationSet)
                return _connectionOnAxisSectionInformation;

            throw new SesamCoreUlsCapacityModelException("UlsThisModel.ConnectionOnAxisSectionInformation is not set -- Aborts.");
        }
    }

    /// <summary>
    /// The warning message is updated during the construction of the stress extraction lines and the capacity check.
    /// </summary>
    public (Dictionary<int, Dictionary<ISifIndex, UlsStressExtractionLineData>>, string) GetStressExtractionLineData(
        bool                   standardCheck,
        SesamCoreUlsWarning sesamCoreUlsWarning,
        bool                   storeDataInString)
    {
        // fill the result points with stress extraction lines data
        Dictionary<int, Dictionary<ISifIndex, UlsStressExtractionLineData>> stressExtractionLinedata = new Dictionary<int, Dictionary<ISifIndex, UlsStressExtractionLineData>>();
        string                                                              debugData                = string.Empty;

        // init the cross section location data
        _connectionOnAxisSectionInformation = new SortedDictionary<int, SortedDictionary<ISifIndex, OnAxisSectionInformation>>();
        // The flag is set before filling so the getter no longer throws. Once set, it is never
        // cleared.
        _isConnectionOnAxisSectionInformationSet = true;

        foreach (EntConnection connection in CapacityModel.Connections)
        {
            // get the result lines and computational levels
            (Dictionary<ISifIndex, UlsStressExtractionLineData> stressExtractionLineData, SortedDictionary<ISifIndex, OnAxisSectionInformation> connectionOnAxisSectionInformation, string debugInfo) =
                GetStressLineConstructionDataForConnection(
                    connection,
                    standardCheck,
                    sesamCoreUlsWarning,
                    storeDataInString
                );

            // Add throws on duplicate connection ids in CapacityModel.Connections.
            stressExtractionLinedata.Add(connection.Id, stressExtractionLineData);
            _connectionOnAxisSectionInformation.Add(connection.Id, connectionOnAxisSectionInformation);

            if (storeDataInString)
            {
                debugData += debugInfo;
            }
        }

        return (stressExtractionLinedata, debugData);
    }

    /// <summary>
    /// Construct the connection and result point stress extraction lines on axis indexed by unique connection identifiers
    /// </summary>
    /// <param name="stressLineConstructionData"></param>
    /// <returns>Dictionary(ConnectionId, Dictionary(ConnectionLineOnAxisDistance, UlsConnectionPointRowData))</returns>
    public Dictionary<int, Dictionary<ISifIndex, Dictionary<UlsAxisSide, SortedDictionary<int, UlsStressExtractionConnectionPoint>>>> ConstructStressExtractionLines(Dictionary<int, Dictionary<ISifIndex, UlsStressExtractionLineData>> stressLineConstructionData)
    {
        // fill the result points with stress extraction lines data
        Dictionary<int, Dictionary<ISifIndex, Dictionary<UlsAxisSide, SortedDictionary<int, UlsStressExtractionConnectionPoint>>>> stressExtractionLines = new Dictionary<int, Dictionary<ISifIndex, Dictionary<UlsAxisSide, SortedDictionary<int, UlsStressExtractionConnectionPoint>>>>();
        
        foreach (KeyValuePair<int, Dictionary<ISifIndex, UlsStressExtractionLineData>> stressExtractionLineData in stressLineConstructionData)
        {
            // The indexer throws when a connection id has no transformation data.
            SortedDictionary<int, double[]> onAxisTransformationsOnInternalIndex = OnAxisTransformations[stressExtractionLineData.Key];

            Dictionary<ISifIndex, Dictionary<UlsAxisSide, SortedDictionary<int, UlsStressExtractionConnectionPoint>>>
                connectionStressExtractionLines =
                    UlsStressExtractionLines.Construct
                                   (stressExtractionLineData.Value, 
                                    onAxisTransformationsOnInternalIndex, 
                                    SortedNodeCoordinatesOnInternalIndex,
                                    InternalExternalNodeMap,
                                    Tolerances.Tolerance);

            stressExtractionLines.Add(stressExtractionLineData.Key, connectionStressExtractionLines);
        }

        return stressExtractionLines;
    }

    /// <summary>
    /// The warning message is updated during the construction of the stress extraction lines and the capacity check.
    /// </summary>
    public Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>> 
        ComputeResultPoints(bool standardCheck, bool storeDataInString = false)
    {
        // The debug text is reset so that each call reports only its own run.
        UlsDebugInfo = string.Empty;

        SesamCoreUlsWarning sesamCoreUlsWarning = new SesamCoreUlsWarning();

        (Dictionary<int, Dictionary<ISifIndex, UlsStressExtractionLineData>> stressExtractionLineData , string dbgInfo) =
            GetStressExtractionLineData(standardCheck, sesamCoreUlsWarning, storeDataInString);

        // Warnings collected in the constructor before this point are kept, and the beta warning
        // is appended to them.
        CheckForUlsAnalysisWarning ??= string.Empty;
        
        if (sesamCoreUlsWarning.HasBetaWarning())
        {
            CheckForUlsAnalysisWarning += sesamCoreUlsWarning.BetaWarningMessage;
        }

        UlsDebugInfo += dbgInfo;

        // return the connection stress extraction lines
        return 
            UlsResultPoints.Compute
                (
                    UlsCrossSectionSegments.Compute
                    (
                        ConstructStressExtractionLines(stressExtractionLineData),
                        InternalExternalElementMap
                    ),
                    SortedElementSpecificationsOnInternalIndex,
                    InternalExternalElementMap,
                    InternalExternalNodeMap,
                    Tolerances.Tolerance
                );
    }

    /// <summary>
    /// auto property GetResultPoints gets the result points
    /// Dictionary(ConnectionId, Dictionary(ConnectionIndex, Dictionary(ConnectionLineOnAxisDistance, (InternalElementId1,InternalElementId2))))
    /// </summary>
    public Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>> 
        GetResultPoints { get; }

    /// <summary>
    /// Get the element identifiers that are used to compute the stresses, normal stress and shear stress.
    /// </summary>
    /// <param name="stressLinesAndElementLevels">Dictionary(connectionId, Dictionary(connectionLineOnAxisDistance, List(ConnectionLine and element levels)))</param>
    /// <returns>set of (sorted) finite element identifiers.</returns>
    [Obsolete("Use the method 'GetElementsForStressComputers(Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>)' instead.")]
    public SortedSet<int> GetElementsForStressComputers(
        SortedDictionary<int, Dictionary<int, List<UlsStressExtractionLineAndElementLevels>>> stressLinesAndElementLevels)
    {
        SortedSet<int> elementIds = new SortedSet<int>();
        
        foreach (KeyValuePair<int, Dictionary<int, List<UlsStressExtractionLineAndElementLevels>>> keyValuePair in stressLinesAndElementLevels)
        {
            foreach (KeyValuePair<int, List<UlsStressExtractionLineAndElementLevels>> keyValuePair1 in keyValuePair.Value)
            {
                foreach (UlsStressExtractionLineAndElementLevels stressExtractionLineAndElementLevels in keyValuePair1.Value)
                {
                    foreach (var elementLevelList in stressExtractionLineAndElementLevels.ElementLevels)
                    {
                        foreach (UlsStressExtractionElementLevelItem elementLevelItem in elementLevelList)
                        {
                            elementIds.Add(elementLevelItem.ElementId);
                        }
                    }
                }
            }
        }

        return elementIds;
    }

    /// <summary>
    /// Get the element identifiers of the result points that are used to compute the stresses
    /// </summary>
    public SortedSet<int> GetElementsForStressComputers(
        Dictionary<int, 
        Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>> elementUnitDomainResultData)
    {
        SortedSet<int> elementIds = new SortedSet<int>();
        
        foreach (KeyValuePair<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>> connectionIdAndSectionData in elementUnitDomainResultData.AsEnumerable())
        {
            foreach (var keyValuePair in connectionIdAndSectionData.Value.AsEnumerable())
            {
                foreach (var keyValuePair1 in keyValuePair.Value.AsEnumerable())
                {
                    foreach (UlsElementUnitDomainResultData elementUnitDomainResult in keyValuePair1.Value.AsEnumerable())
                    {
                        int firstElementId = elementUnitDomainResult.ElementAtPointA.ElementId;
                        int secondElementId = elementUnitDomainResult.ElementAtPointB.ElementId;

                        // The set records one stress computer per element, so a result point
                        // spanning two elements cannot be served and aborts.
                        if (firstElementId == secondElementId)
                        {
                            // insert the element id
                            elementIds.Add(firstElementId);
                        }
                        else
                        {
                            throw new SesamCoreUlsCapacityModelException("UlsThisModel.GetElementsForStressComputers -- Unequal element Ids for result point, IdA = " +
                                                  firstElementId.ToString(CultureInfo.InvariantCulture) +
                                                  ", IdB = " + 
                                                  secondElementId.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
            }
        }

        return elementIds;
    }

    /// <summary>
    /// Get the element stress computers used in computing the stresses in the relative uls stress system
    /// </summary>
    /// <param name="listOfFiniteElementIds">list of finite elements</param>
    /// <returns>sorted dictionary (connectionId, SesamCoreElementStressComputer)</returns>
    public SortedDictionary<int, ISesamCoreElementStressComputer> 
        GetSesamCoreElementStressComputers(SortedSet<int> listOfFiniteElementIds)
    {
        // instantiate stress computers
        SortedDictionary<int, ISesamCoreElementStressComputer> stressComputers = new SortedDictionary<int, ISesamCoreElementStressComputer>();

        foreach (int finiteElementId in listOfFiniteElementIds)
        {
            (ISesamCoreElement sesamCoreElement, ISesamCoreMaterial sesamCoreMaterial) =
                FemModel.GetSesamCoreElementAndMaterial(finiteElementId, Tolerances.Delta);

            // Instantiate the element stress computer
            ISesamCoreElementStressComputer stressComputer = SesamCoreElementStressComputerFactory.Create(sesamCoreElement, sesamCoreMaterial);

            // Ids come from a SortedSet, so they are unique and Add cannot throw here.
            stressComputers.Add(finiteElementId, stressComputer);
        }

        return stressComputers;
    }

    /// <summary>
    /// Get the element stress computers and the SesamCoreElements used in computing the stresses in the relative uls stress system
    /// </summary>
    /// <param name="listOfFiniteElementIds">list of finite elements</param>
    /// <returns>sorted dictionaries (connectionId, SesamCoreElementStressComputer), (connectionId, SesamCoreElement)</returns>
    public (SortedDictionary<int, ISesamCoreElementStressComputer>, SortedDictionary<int, ISesamCoreElement>) 
        GetSesamCoreElementStressComputersAndSesamCoreElement(SortedSet<int> listOfFiniteElementIds)
    {
        SortedDictionary<int, ISesamCoreElementStressComputer> stressComputers =
            new SortedDictionary<int, ISesamCoreElementStressComputer>();

        SortedDictionary<int, ISesamCoreElement> sesamCoreElements =
            new SortedDictionary<int, ISesamCoreElement>();

        foreach (int finiteElementId in listOfFiniteElementIds)
        {
            (ISesamCoreElement sesamCoreElement, ISesamCoreMaterial sesamCoreMaterial) =
                FemModel.GetSesamCoreElementAndMaterial(finiteElementId, Tolerances.Delta);

            // insert the sesam core element
            sesamCoreElements.Add(finiteElementId, sesamCoreElement);

            // Instantiate the element stress computer
            ISesamCoreElementStressComputer stressComputer = SesamCoreElementStressComputerFactory.Create(sesamCoreElement, sesamCoreMaterial);

            stressComputers.Add(finiteElementId, stressComputer);
        }

        return (stressComputers, sesamCoreElements);
    }

    /// <summary>
    /// Get the on axis transformation for the given connection identifier and internal onaxis node identifier
    /// </summary>
    /// <param name="connectionId"></param>
    /// <param name="internalOnAxisNodeId"></param>
    /// <returns></returns>
    public double[] GetOnAxisTransformation(int connectionId, int internalOnAxisNodeId)
    {
        // Both lookups throw KeyNotFoundException for unknown ids. No fallback transformation is
        // given.
        return OnAxisTransformations[connectionId][internalOnAxisNodeId];
    }

    /// <summary>
    /// Get the connection on axis coordinates indexed by corresponding internal node ids
    /// </summary>
    public SortedDictionary<int, Gcoord> OnAxisNodeCoordinatesOnInternalIndex { get; }

    /// <summary>
    /// Get the transformed stresses for a result definition and insert them on the constructed line
    /// </summary>
    /// <param name="displacements">set of element displacements</param>
    /// <param name="stressComputer">the corresponding stress computer</param>
    /// <param name="elementUnitDomainResultData">the unit domain result data</param>
    /// <param name="globalToLocalTransformation">global to local transfrom for the crossectional plane centre coordinates</param>
    /// <param name="constructedLine">the stresses results constructed on the line</param>
    public void GetTransformedStresses(
        List<INodeDisplacement> displacements, 
        ISesamCoreElementStressComputer stressComputer,
        List<UlsElementUnitDomainResultData> elementUnitDomainResultData,
        double[] globalToLocalTransformation,
        SortedDictionary<double, List<IElementIdAndStressForce>> constructedLine)
    {

        // Exactly one result definition is accepted per call. An empty list or more than one entry
        // aborts before anything is written to the constructed line.
        if (elementUnitDomainResultData.Count != 1)
        {
            throw new SesamCoreUlsCapacityModelException("UlsThisModel.GetTransformedStresses -- Illegal number of result definitions = " + elementUnitDomainResultData.Count.ToString(CultureInfo.InvariantCulture) + ", -- Aborts.");
        }

        // get the single result data list
        UlsElementUnitDomainResultData resultData = elementUnitDomainResultData.First();

        // did we get results on the same element?
        int elementA = resultData.ElementAtPointA.ElementId;
        int elementB = resultData.ElementAtPointB.ElementId;

        // The stresses are computed by one element's stress computer, so both result points must
        // lie in the same element.
        if (elementA != elementB)
        {
            throw new SesamCoreUlsCapacityModelException("UlsThisModel.GetTransformedStresses -- Unequal elements assigned to the result definitions, Element Id A = " + elementA.ToString(CultureInfo.InvariantCulture) + ", Element Id B = " + elementB.ToString(CultureInfo.InvariantCulture) + ", -- Aborts.");
        }

        // check for unequal element line codes
        CoreDefinitions.ElementLineCode elementLineCodeA = resultData.ElementAtPointA.ElementLineCode;
        CoreDefinitions.ElementLineCode elementLineCodeB = resultData.ElementAtPointB.ElementLineCode;

        // for E1, E3, E4 elements elementLineCodes for A and B may be differet -- not a problem
        // for panels on the other hand only an E1 element is allowed. For this case the element
        // line codes for A and B ust be equal.

        if (elementLineCodeA == CoreDefinitions.ElementLineCode.PanelLineA ||
            elementLineCodeB == CoreDefinitions.ElementLineCode.PanelLineA)
        {
            if (elementLineCodeB != elementLineCodeA)
            {
                throw new SesamCoreUlsCapacityModelException("UlsThisModel.GetTransformedStresses -- Unequal element line codes assigned to the result definitions, Element line code A = " + 
                                          elementLineCodeA.ToString() + 
                                          ", Element line code B = " + 
                                          elementLineCodeB.ToString() + 
                                          ", -- Aborts.");
            }
        }

        // get the global finite element coordinates transformed to bent girder co-ordinate system
        SesamCoreUlsWarning sesamUlsWarning = new SesamCoreUlsWarning();

        List<IElementStressAndForce>? elementStressAndForce = 
            GetTransformedStresses(
                displacements,
                stressComputer,
                resultData,
                globalToLocalTransformation,
                sesamUlsWarning
            );

        // does the sesamUlsWarning have a 'plane stress state' warning message?

        // NOTE 1: Due to lockObject we may get filled warning messages for multiple connections.
        if (sesamUlsWarning.HasPlaneStressStateWarningWarning() && ControlOptionSettings.PlaneStressWarningIsNotIssuedForPanel)
        {
            lock (_lockObject)
            {
                // update the Warning string
                CheckForUlsAnalysisWarning = string.Empty;
                CheckForUlsAnalysisWarning += CheckForUlsAnalysisWarning + "Warning: For capacity model with ID = " + this.CapacityModel.Id.ToString() + System.Environment.NewLine + sesamUlsWarning.PlaneStressStateWarningMessage;

                // update the control option settings to issue this warning message only once for panels
                // NOTE 2: (ref. bug #81405): This is a quick-and-dirty fix.        
                ControlOptionSettings.PlaneStressWarningIsNotIssuedForPanel = false;                
            }
        }

        if (ControlOptionSettings.WriteDebugInfo == UlsWriteDebugInfo.Yes)
        {   
            // Each call overwrites the debug string, so it holds only the last element's
            // transformed stresses.
            lock (_lockObject)
            {
                // fill the element finite element stresses sting
                UlsTransformedFiniteElementStresses = string.Empty;
                foreach (IElementStressAndForce stressAndForceItem in elementStressAndForce)
                {
                    UlsTransformedFiniteElementStresses +=
                        ElementStressAndForce.ToString(stressAndForceItem) + System.Environment.NewLine;
                }
            }
        }

        // insert on relevant axis
        // assign the transformed stresses to the connnection, discretization and element levels
        if (elementStressAndForce != null)
        {
            // A single stress result is keyed on the distance of point A only. The distance of
            // point B is not used here.
            if(elementStressAndForce.Count == 1)
            {
                double onAxisDistance = resultData.ElementAtPointA.DistanceFromConnectionAxis;

                // Results from different elements at the same axis distance are collected in one
                // list. The key is the exact double distance, so distances that differ only by
                // rounding give separate entries.
                if (!constructedLine.TryGetValue(onAxisDistance, out List<IElementIdAndStressForce>? stressAndForceList))
                {
                    stressAndForceList = new List<IElementIdAndStressForce>();
                    constructedLine.Add(onAxisDistance, stressAndForceList);
                }

                // insert the results
                stressAndForceList.Add(ElementStressAndForceFactory.Create(elementA, elementStressAndForce[0]));
            }
            else if(elementStressAndForce.Count == 3)
            {
                // results on three collinear coplanar points -- element type E1 (panel lines A, B) and E4
                double distanceFromZAxisA = resultData.ElementAtPointA.DistanceFromConnectionAxis;
                double distanceFromZAxisB = resultData.ElementAtPointB.DistanceFromConnectionAxis;
                
                // Mid is the centre of the A and B distances. If it matches A within the
                // tolerance, then A and B lie at about the same distance. Example: A = 0.2 and B =
                // 0.2 give mid = 0.2, so this is the E1 case. A = 0.0 and B = 0.4 give mid = 0.2,
                // which differs from A by 0.2, so this is the E4 case with three separate lines.
                double mid  = (distanceFromZAxisA + distanceFromZAxisB) / 2.0;
                if (Math.Abs(mid - distanceFromZAxisA) < Tolerances.Tolerance)
                {
                    // element type E1

                    // insert the line a data
                    if(!constructedLine.TryGetValue(distanceFromZAxisA, out List<IElementIdAndStressForce>? stressAndForceListA))
                    {
                        stressAndForceListA = new List<IElementIdAndStressForce>();
                        constructedLine.Add(distanceFromZAxisA, stressAndForceListA);
                    }

                    // insert the line c data
                    if(!constructedLine.TryGetValue(distanceFromZAxisB, out List<IElementIdAndStressForce>? stressAndForceListC))
                    {
                        stressAndForceListC = new List<IElementIdAndStressForce>();
                        constructedLine.Add(distanceFromZAxisB, stressAndForceListC);
                    }

                    // insert the results
                    stressAndForceListA.Add(ElementStressAndForceFactory.Create(elementA, elementStressAndForce[0]));
                    stressAndForceListC.Add(ElementStressAndForceFactory.Create(elementA, elementStressAndForce[2]));
                }
                else
                {
                    // element type E4

                    // insert the line a data
                    if (!constructedLine.TryGetValue(distanceFromZAxisA, out List<IElementIdAndStressForce> stressAndForceListA))
                    {
                        stressAndForceListA = new List<IElementIdAndStressForce>();
                        constructedLine.Add(distanceFromZAxisA, stressAndForceListA);
                    }

                    // insert the line b data
                    if (!constructedLine.TryGetValue(mid, out List<IElementIdAndStressForce>? stressAndForceListB))
                    {
                        stressAndForceListB = new List<IElementIdAndStressForce>();
                        constructedLine.Add(mid, stressAndForceListB);
                    }

                    // insert the line c data
                    if (!constructedLine.TryGetValue(distanceFromZAxisB, out List<IElementIdAndStressForce>? stressAndForceListC))
                    {
                        stressAndForceListC = new List<IElementIdAndStressForce>();
                        constructedLine.Add(distanceFromZAxisB, stressAndForceListC);
                    }

                    // insert the results
                    stressAndForceListA.Add(ElementStressAndForceFactory.Create(elementA, elementStressAndForce[0]));
                    stressAndForceListB.Add(ElementStressAndForceFactory.Create(elementA, elementStressAndForce[1]));
                    stressAndForceListC.Add(ElementStressAndForceFactory.Create(elementA, elementStressAndForce[2]));

                    // Sharing the middle line with another element's results is allowed only for
                    // panel line A. Otherwise a second contribution at the mid distance is treated
                    // as an error.
                    if (stressAndForceListB.Count > 1 && elementLineCodeA is not (CoreDefinitions.ElementLineCode.PanelLineA or CoreDefinitions.ElementLineCode.ParallelElementLine))
                    {
                        // bug 45906
                        throw new SesamCoreUlsCapacityModelException("UlsThisModel.GetTransformedStresses -- Number of internal stress results contributions for element = " + InternalExternalElementMap[elementA].ToString(CultureInfo.InvariantCulture) + ", is illegal -- #results = " + stressAndForceListB.Count.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }
            else
            {
                throw new SesamCoreUlsCapacityModelException("UlsThisModel.GetTransformedStresses -- Number of stress results for element = " + InternalExternalElementMap[elementA].ToString(CultureInfo.InvariantCulture) + ", is illegal = " + elementStressAndForce.Count.ToString(CultureInfo.InvariantCulture));
            }
        }
        else
        {
            throw new SesamCoreUlsCapacityModelException("UlsThisModel.GetTransformedStresses -- No stresses computed for element id = " + InternalExternalElementMap[elementA].ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Dispose the result query and the finite element model
    /// </summary>
    public void Dispose()
    {
        // The result query is disposed before the FE model. Neither may be used after this call.
        SestraResultQuery.Dispose();
        FemModel.Dispose();
    }

    /// <summary>
    /// Get and assign the cross sectional locations information list for a given connection 
    /// </summary>
    /// <param name="connectionId">the connection identifier</param>
    /// <param name="finiteElementNodes">list of finite element node identifiers for a connection</param>
    ///<param name="standardCheck"></param>
    /// <returns>cross section id(index), distance from connection axis, list of closest on axis node id</returns>
    /// <exception cref="SesamCoreUlsCapacityModelException"></exception>
    private List<OnAxisSectionInformation> GetCrossSectionLocations(int connectionId, List<int> finiteElementNodes, bool standardCheck)
    {
        // get internal node ids and corresponding distance from the connection axis
        var connectionNodeDistances = ConnectionNodeDistances[connectionId];

        // get the section locations (starting index 1)
        int[] sectionLocationIndexes = [1, 2, 3];

        // For the simplified girder check, the standard procedure for determining sections used for the FE stress extraction does not apply. 
        // The only cross sections to check are the first and last sections containing nodes with the known stresses to be checked.
        return !standardCheck
            ? UlsThisModelStatic.GetListOfSectionNodesSimplifiedGirderCheck(sectionLocationIndexes,
                                                                             finiteElementNodes, connectionNodeDistances,
                                                                             ExternalInternalNodeMap, Tolerances.Tolerance)
            : UlsThisModelStatic.GetListOfSectionNodes(sectionLocationIndexes,
                                                        finiteElementNodes, connectionNodeDistances,
                                                        ExternalInternalNodeMap, Tolerances.Tolerance);
    }
    
    /// <summary>
    /// Get the stress line construction data needed for each of the connections
    /// </summary>
    /// <param name="connection">the connection that the stress lines to be constructed for</param>
    /// <param name="standardCheck">flag, is the check standard or not</param>
    /// <param name="sesamCoreUlsWarning"></param>
    /// <param name="storeDataInString">a flag that regulates if the warning message is to be kept ot not</param>
    /// <returns>a dictionary containing the line number and element numbers for each connection, and a warning string</returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="SesamCoreUlsCapacityModelException"></exception>
    private (Dictionary<ISifIndex, UlsStressExtractionLineData> stressExtractionLineData, 
             SortedDictionary<ISifIndex, OnAxisSectionInformation> connectionOnAxisSectionInformation, 
             string debugInfo)
        GetStressLineConstructionDataForConnection(
            EntConnection                    connection, 
            bool                             standardCheck,
            SesamCoreUlsWarning sesamCoreUlsWarning,
            bool                             storeDataInString)
    {
        // get the transformation matrices indexed on the external node, i.e., OnAxisTransformation[ExternalId]
        if (!OnAxisTransformations.TryGetValue(connection.Id, out SortedDictionary<int, double[]>? onAxisTransformationsOnInternalIndex))
        {
            throw new SesamCoreUlsCapacityModelException("UlsThisModel.GetStressLineConstructionDataForConnection -- The connection " + connection.Id.ToString(CultureInfo.InvariantCulture) + " does not contain on axis transformation data.");
        }

        // get the location of the cross sections along the connection
        List<OnAxisSectionInformation> onAxisSectionInformation = GetCrossSectionLocations(connection.Id, connection.FiniteElementNodes, standardCheck);

        // insert OnAxisSectionInformationList in the SortedDictionary
        SortedDictionary<ISifIndex, OnAxisSectionInformation> connectionOnAxisSectionInformation = new SortedDictionary<ISifIndex, OnAxisSectionInformation>();

        // Section identifier and closest node together form the key. A duplicate pair makes Add
        // throw.
        foreach (OnAxisSectionInformation onAxisSectionInformationItem in onAxisSectionInformation)
        {
            connectionOnAxisSectionInformation.Add
            (
                SifIndexFactory.Create(onAxisSectionInformationItem.SectionIdentifier, onAxisSectionInformationItem.ClosestOnAxisNodeId),
                onAxisSectionInformationItem
            );
        }

        // init the debug data
        string debugInfo = string.Empty;
        if (storeDataInString)
        {
            debugInfo = WriteCrossSectionLocations("UlsThisModel.GetStressLineConstructionDataForConnection", connection, onAxisSectionInformation);
        }

        // get the node ids that will be used to define the elements
        SortedSet<int> externalNodeIds = new SortedSet<int>();
        // Same mapping as in GetStressLines. Any node not in ExternalInternalNodeMap throws here.
        foreach (int node in connection.FiniteElementNodes)
        {
            externalNodeIds.Add(ExternalInternalNodeMap[node]);
        }

        // Get the distance input for constructing the stress extraction lines

        // get stressExtractionLineData
        (Dictionary<ISifIndex, UlsStressExtractionLineData> stressExtractionLineData, string debugInfoFromData) =
            UlsStressLineConstructionDataForConnection.Get(
                standardCheck,
                FemModel,
                connection,
                onAxisSectionInformation,
                SortedPlateGeometryOnPlateIndex,
                SortedPlateAdjacencyOnPlateIndex,
                _sortedStiffenerAdjacencyOnStiffenerIndex,
                onAxisTransformationsOnInternalIndex,
                SortedNodeCoordinatesOnInternalIndex,
                SortedElementSpecificationsOnInternalIndex,
                InternalExternalElementMap,
                InternalExternalNodeMap,
                externalNodeIds,
                Tolerances,
                _elementLineAndDissection,
                sesamCoreUlsWarning,
                ControlOptionSettings,
                storeDataInString
            );

        // update the debug data
        if (storeDataInString)
        {
            debugInfo += debugInfoFromData;
        }

        return (stressExtractionLineData, connectionOnAxisSectionInformation, debugInfo);
    }

    /// <summary>
    /// Write the cross section locations of a connection to a debug string.
    /// </summary>
    /// <param name="method">the method calling</param>
    /// <param name="connection">the corresponding connection</param>
    /// <param name="crossSectionLocations">the corresponding cross section locations list</param>
    private static string WriteCrossSectionLocations(string method, EntConnection connection, List<OnAxisSectionInformation> crossSectionLocations)
    {
        // Built with invariant culture so the debug text does not depend on locale.
        string debugInfoText = "In method '" + method.ToString(CultureInfo.InvariantCulture) + "' for Connection.Id = " + connection.Id.ToString(CultureInfo.InvariantCulture);
        debugInfoText += System.Environment.NewLine;

        foreach (OnAxisSectionInformation onAxisSectionInformationItem in crossSectionLocations)
        {
            debugInfoText += OnAxisSectionInformation.ToString(onAxisSectionInformationItem) + System.Environment.NewLine;
        }

        debugInfoText += System.Environment.NewLine;
        
        return debugInfoText;
    }
    
    /// <summary>
    /// Get the stresses at the result points transformed to the local coordinate system
    /// </summary>
    /// <returns>stress at point coordinates (RDB)</returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="SesamCoreUlsCapacityModelException"></exception>
    private List<IElementStressAndForce> 
        GetTransformedStresses(
            List<INodeDisplacement> displacements, 
            ISesamCoreElementStressComputer stressComputer,
            UlsElementUnitDomainResultData elementUnitDomainResultData,
            double[] globalToLocalTransformation,
            SesamCoreUlsWarning sesamCoreUlsWarning)
    {
        // create a transformer
        UlsStressAndForceTransformer stressAndForceTransformer = new UlsStressAndForceTransformer();

        // Consider conventional origin point coordinates with 'ecc'
        List<Point> resultPoints = Rdielcor.GetResultPoints(elementUnitDomainResultData.UnitDomainResultPoints, ElementSide);

        // element linecodes
        CoreDefinitions.ElementLine elementLineA = elementUnitDomainResultData.ElementAtPointA.ElementLine;
        CoreDefinitions.ElementLineCode elementLineCodeA = elementUnitDomainResultData.ElementAtPointA.ElementLineCode;

        CoreDefinitions.ElementLine elementLineB = elementUnitDomainResultData.ElementAtPointB.ElementLine;
        CoreDefinitions.ElementLineCode elementLineCodeB = elementUnitDomainResultData.ElementAtPointB.ElementLineCode;

        // get the stresses ('point on ecc') for all connections and all lines - in finite element global csy
        List<IElementStressAndForce> stressAndForce = 
            stressComputer.ResultPointStresses(
                resultPoints, 
                ElementStressComputerLine(elementLineA), 
                ElementStressComputerLine(elementLineB), 
                ElementStressComputerLineCode(elementLineCodeA), 
                ElementStressComputerLineCode(elementLineCodeB),
                ElementSide,
                displacements,
                CoreDefinitions.ElementLineStressOption.StressForceDisplacementAndLoad
                );
      
        // update the stress extraction line construction data with the transformed stresses
        if (ControlOptionSettings.WriteDebugInfo == UlsWriteDebugInfo.Yes)
        {
            // fill the element finite element stresses sting
            UlsFiniteElementStresses = string.Empty;
            foreach (IElementStressAndForce stressAndForceItem in stressAndForce)
            {
                UlsFiniteElementStresses += ElementStressAndForce.ToString(stressAndForceItem) + System.Environment.NewLine;
            }
        }

        // get the result point transformations
        List<TransformationMatrix> resultPointTransformations = 
            stressComputer.SesamCoreElement.ResultPointTransformationMatrices(resultPoints);

        // sanity check
        if (resultPointTransformations.Count == 1)
        {
            // The elementAtPointA and elementAtPointB transformations are equal because we defined the line to be parallel 
            // with the yg or zg axis, not just with an unspecified principal direction.

            // The total transformation of the stress takes the stresses from global to the global to local coordinate systems.

            // get the transformation from global to local coordinate system
            double[] totalToLocalCoordinateSystemTransformation =
                MatVecOps.MatrixMultiply(3, globalToLocalTransformation,
                                         resultPointTransformations[0].T);

            // transform the stresses
            return 
                stressAndForceTransformer.GetTransformedStressesAndForces(
                    stressAndForce, 
                    totalToLocalCoordinateSystemTransformation, 
                    sesamCoreUlsWarning,
                    ControlOptionSettings.IgnorePlaneStressStateError);
        }
        else
        {
            // there where more than one transformations returned
            List<double[]> totalToLocalCoordinateSystemTransformations = new List<double[]>();

            // One total transform is produced per returned result point matrix, in matching order.
            foreach (var resultPointTransformation in resultPointTransformations)
            {
                totalToLocalCoordinateSystemTransformations.Add(
                    MatVecOps.MatrixMultiply(3, globalToLocalTransformation,
                                             resultPointTransformation.T));
            }

            // transform the stresses
            return 
                stressAndForceTransformer.GetTransformedStressesAndForces
                    (stressAndForce, 
                     totalToLocalCoordinateSystemTransformations, 
                     sesamCoreUlsWarning,
                     ControlOptionSettings.IgnorePlaneStressStateError);
        }
    }

    /// <summary>
    /// NOTE: semaphore needed for handling of parallization, however, this is not implemented for serial computations,
    ///       but need to be included anyway because there is no way to predict how this module will be used -- 
    ///       -- maybe in the future.
    /// </summary>
    private readonly Object _lockObject = new Object();

    /// <summary>
    /// A sorted map of (Key=InternalElementId, Value=UlsFeAdjacencyData)
    /// </summary>
    private readonly SortedDictionary<int, UlsFeAdjacencyData> _sortedStiffenerAdjacencyOnStiffenerIndex;

    /// <summary>
    /// If true, the stress extraction lines are constructed as element lines, otherwise as an element dissection.
    /// </summary>
    private readonly bool _elementLineAndDissection;

    /// <summary>
    /// Flag, if true computes the stress extraction lines based on the standard check, otherwise, based on the simplified check.
    /// </summary>
    private readonly bool _standardOrSimplifiedCheck;

    /// <summary>
    /// This flag is used to make sure that it is an application error, if _connectionOnAxisSectionInformation is accessed by request before it has been properly updated.
    /// </summary>
    private bool _isConnectionOnAxisSectionInformationSet;

    // The element stress computers name an element's edges Line1..Line4 where the element specification names them
    // Across1..Across4, and a stress line along an edge or a diagonal Parallel and Diagonal.
    private static CoreDefinitions.ElementLine ElementStressComputerLine(CoreDefinitions.ElementLine line) => line switch
    {
        CoreDefinitions.ElementLine.Across1 => CoreDefinitions.ElementLine.Line1,
        CoreDefinitions.ElementLine.Across2 => CoreDefinitions.ElementLine.Line2,
        CoreDefinitions.ElementLine.Across3 => CoreDefinitions.ElementLine.Line3,
        CoreDefinitions.ElementLine.Across4 => CoreDefinitions.ElementLine.Line4,
        _ => line,
    };

    private static CoreDefinitions.ElementLineCode ElementStressComputerLineCode(CoreDefinitions.ElementLineCode code) => code switch
    {
        CoreDefinitions.ElementLineCode.ParallelElementLine => CoreDefinitions.ElementLineCode.Parallel,
        CoreDefinitions.ElementLineCode.ParallelElementDiagonal => CoreDefinitions.ElementLineCode.Diagonal,
        _ => code,
    };

    /// <summary>
    /// Information about the on axis collinear coplenar nodes, for each of the cutting sections. 
    /// </summary>
    private SortedDictionary<int, SortedDictionary<ISifIndex, OnAxisSectionInformation>> _connectionOnAxisSectionInformation;
}
