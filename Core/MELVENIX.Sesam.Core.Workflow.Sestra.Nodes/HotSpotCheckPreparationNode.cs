using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.CapacityModel;
using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.NodeMapping;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

/// <summary>
/// Defines a <see cref="AnalysisNetworkNode"/> that prepares hotspot check points for analysis.
/// </summary>
public class HotSpotCheckPreparationNode : AnalysisNetworkNode
{
    private readonly SesamCoreContext sesamCoreContext = SesamCoreContext.Constrained;

    private readonly ISnCurveLibrary snCurveLibrary;

    private readonly IUnitAdapter unitAdapter;

    private readonly ConcurrentDictionary<int, SestraElementProperties> elementPropertiesTable = new();

    private readonly NodeMapper<StressTypeKFactorsSpecification> nodeMapperStressTypeKFactors;

    private readonly ConcurrentDictionary<int, ISesamCoreElementStressComputer> stressComputers = new();

    private readonly ConcurrentDictionary<int, IElementStressResultSpecification> resultSpecs = new();

    private readonly ConcurrentDictionary<int, byte> pendingHotSpotCheckElementsExternal = new();

    /// <summary>
    /// Initialises a new instance of the <see cref="HotSpotCheckPreparationNode"/> class.
    /// </summary>
    /// <param name="hotSpotModels">The geometric hotspot models.</param>
    /// <param name="snCurveLibrary">The <see cref="ISnCurveLibrary"/> storing loaded SN-curves</param>
    /// <param name="unitAdapter">The <see cref="IUnitAdapter"/></param>
    /// <param name="nodeMapperStressTypeKFactors">The <see cref="NodeMapper{StressTypeKFactorsSpecification}"/> for
    /// stress type K-factors.</param>
    /// <param name="timeHistoryDirective">The <see cref="TimeHistoryFatigueTime"/> directive containing time series parameters.</param>
    public HotSpotCheckPreparationNode(IEnumerable<SifHotSpotJson> hotSpotModels,
        ISnCurveLibrary snCurveLibrary   ,
        IUnitAdapter unitAdapter,
        NodeMapper<StressTypeKFactorsSpecification> nodeMapperStressTypeKFactors,
        TimeHistoryFatigueTime timeHistoryDirective = null) : base(false)
    {
        this.snCurveLibrary = snCurveLibrary;
        this.unitAdapter = unitAdapter;
        this.nodeMapperStressTypeKFactors = nodeMapperStressTypeKFactors;
        // This runs the setter, which builds one HotSpotBuilder per model from the fields assigned
        // above, so those fields must be set before this line.
        HotSpotModels = hotSpotModels.ToArray();
        foreach (int elementId in HotSpotModels.SelectMany(hsm => hsm.HotSpotPatch.Elements))
        {
            // The byte value is unused; the dictionary serves as a concurrent set of external
            // element ids still awaiting properties. Ids repeated across patches collapse into one
            // entry.
            pendingHotSpotCheckElementsExternal[elementId] = 0;
        }
        TimeHistoryDirective = timeHistoryDirective;
        DefineAction<SestraElementProperties>(SetElementProperties);
        DefineAction<ElementDisplacementCompletedMessage>(ProcessCompletionMessage, ElementPropertiesReceived);
        DefineOutput<HotSpotCheck>();
    }

    private bool ElementPropertiesReceived(ElementDisplacementCompletedMessage dummy)
    {
        // The completion message is handled only once every external element id listed in any hot
        // spot patch has had its properties received; until then this guard keeps the message
        // waiting.
        return pendingHotSpotCheckElementsExternal.IsEmpty;
    }

    /// <summary>
    /// (Optional) The <see cref="TimeHistoryFatigueTime">directive</see> defining a time series.
    /// </summary>
    public TimeHistoryFatigueTime TimeHistoryDirective { get; }

    /// <summary>
    /// The current <see cref="IUnitAdapter">unit adapter</see> for the hotspot builders.
    /// </summary>
    public IUnitAdapter UnitAdapter => unitAdapter;

    /// <summary>
    /// The current <see cref="ISnCurveLibrary">SN-curve library</see> for the hotspot builders.
    /// </summary>
    public ISnCurveLibrary SnCurveLibrary => snCurveLibrary;

    /// <summary>
    /// Gets or sets the geometric hotspot models.
    /// </summary>
    /// <remarks>
    /// Setting it creates one hot spot builder per model and replaces the existing builders.
    /// Setting it to <c>null</c> removes all hot spot builders.
    /// </remarks>
    public SifHotSpotJson[] HotSpotModels
    {
        // The models are read back from the builders, so an unset or null builder array yields an
        // empty array rather than null.
        get => hotSpotBuilders?.Select(hsm => hsm.HotSpotModel).ToArray() ?? [];
        // Setting replaces every builder and loses any partially collected element properties. A
        // null value leaves the builders null, and the methods that loop over them would then
        // throw.
        set => hotSpotBuilders = value?.Select(hsm => new HotSpotBuilder(hsm, SnCurveLibrary, UnitAdapter, nodeMapperStressTypeKFactors)).ToArray();
    }

    /// <summary>
    /// Gets the complete collection of the hotspots that have been successfully constructed.
    /// </summary>
    /// <remarks>
    /// <b>Important:</b> The <see cref="IEnumerable{T}"/> results from calling <see cref="HotSpotCheckPreparationNode.HotSpotCheckPreparationNode(IEnumerable{SifHotSpotJson},ISnCurveLibrary,IUnitAdapter,NodeMapper{StressTypeKFactorsSpecification},TimeHistoryFatigueTime)"/>
    /// is an array containing all the hotspots that have been assigned by the calling application. The contents of this array may differ from this enumeration,
    /// because a hotspot may not be constructible, e.g. if a patch consists of elements that are disconnected.
    /// </remarks>
    public IEnumerable<HotspotModel> HotSpots
    {
        // Stays null until every builder has produced its hot spot; BuildHotSpots uses that null
        // to tell whether construction is still open.
        get => hotspots?.Values;
        set
        {
            // ToDictionary throws on duplicate hot spot ids and on a null value, so the null check
            // below only covers a null result, which ToDictionary does not return.
            hotspots = value.ToDictionary(hs => hs.Id, hs => hs);
            if (hotspots == null || hotspots.Count == 0)
            {
                return;
            }
            // Builds the lookup from element id to check point elements only when at least one hot
            // spot exists.
            IndexCheckPointElements();
        }
    }

    /// <summary>
    /// Processes the <paramref name="completionMessage"/> that completes the preparation of models.
    /// </summary>
    /// <param name="completionMessage">The completion message of type <see cref="ElementDisplacementCompletedMessage"/>.</param>
    /// <remarks>
    /// The hotspots are initialised from the model information in <paramref name="completionMessage"/> using the nodes present
    /// in the finite element model with node and element numbers that are <b>internal</b> to Sestra.
    /// </remarks>
    [SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalseAccordingToNullableAPIContract")]
    public void ProcessCompletionMessage(ElementDisplacementCompletedMessage completionMessage)
    {
        // Kept so that each published HotSpotCheck can carry the same completion message.
        elementDisplacementCompletionMessage = completionMessage;
        IFiniteElementModelInfo modelInfo = elementDisplacementCompletionMessage.ModelInfo;

        // Assign internal node numbers to hot spots
        foreach (HotSpotBuilder hsb in hotSpotBuilders)
        {
            HotSpotJson hotSpot = hsb.HotSpotModel.HotSpot;
            int internalNodeId = modelInfo.GetInternalNodeId(hotSpot.Node);
            // A negative id means the external node is absent from the model; the builder then
            // keeps its previous internal node id, whose default is 0.
            if (internalNodeId < 0)
            {
                Log($"**WARNING**: No internal node number was found for hotspot {hotSpot.CheckPointId} on external node {hotSpot.Node}");
                continue;
            }
            hsb.SetInternalNodeId(internalNodeId);
        }

        // Build the hot spot check points and complete time series
        foreach (SestraElementProperties properties in elementPropertiesTable.Values)
        {
            // BuildHotSpots returns at once after the hot spots have been assigned, so later
            // properties in this loop are skipped.
            BuildHotSpots(properties, modelInfo);
        }
        // With no hot spot models there is nothing to build, so an empty set is assigned.
        if (hotSpotBuilders.Length == 0)
        {
            HotSpots = Array.Empty<HotspotModel>();
        }
        // Runs even when not all hot spots could be built; the hotspots dictionary is then null
        // and this call throws.
        CompleteTimeSeries();
    }

    private void BuildHotSpots(SestraElementProperties elementProperties, IFiniteElementModelInfo modelInfo)
    {
        if (HotSpots != null)
        {
            // Prevents a second assignment of HotSpots, which would rebuild the dictionary and the
            // element lookup.
            return; // do not overwrite existing hot spot models
        }
        foreach (HotSpotBuilder hsb in hotSpotBuilders)
        {
            hsb.UpdateElementProperties(elementProperties, stressComputers, sesamCoreContext, modelInfo);
        }

        // Hot spots are published only as a complete set: one builder that cannot complete, for
        // example a patch referencing an element with no properties, keeps HotSpots null.
        if (hotSpotBuilders.All(hsb => hsb.IsCreated) && HotSpots == null)
        {
            HotSpots = hotSpotBuilders.Select(hsb => hsb.HotSpot);
        }
    }

    private void CompleteTimeSeries()
    {
        bool errorFlag = false;
        List<string> errorMessages = [];
        // Add a leading blank line to separate messages from a preceding output
        errorMessages.Add(string.Empty);
        // The time stamp uses the local clock's long time pattern.
        errorMessages.Add($"{DateTime.Now:T} Starting geometric hot spot model verification.");
        List<string> localErrorMessages = [];
        foreach (HotspotModel hotSpot in hotspots.Values)
        {
            // The local buffer is reused per hot spot and copied into the overall list only when
            // the hot spot has an error.
            localErrorMessages.Clear();
            localErrorMessages.Add("Diagnostics: " + $"{hotSpot.Name}");
            bool publishFlag = true;
            foreach ((string diagnosticsMessage, int severity) in hotSpot.FatigueCheckPoint.Diagnostics)
            {
                // Zero and positive severities are logged with the hot spot but do not stop its
                // results from being published.
                if (severity < 0) // Any negative value denotes an error
                {
                    publishFlag = false;
                    errorFlag = true;
                }
                localErrorMessages.Add("   " + $"{diagnosticsMessage} {severity}");
            }
            HotSpotCheck hsc = new()
            {
                CheckPointId = hotSpot.CheckPointId,
                PublishResults = publishFlag,
                CompletionMessage = elementDisplacementCompletionMessage,
                HotSpotModel = hotSpot,
                CheckPoint = hotSpot.FatigueCheckPoint,
                TimeSeriesInterval = TimeHistoryDirective
            };
            // Every hot spot is published, including faulty ones; PublishResults tells consumers
            // whether to use its results. The call blocks until publishing completes.
            PublishAsync(hsc).GetAwaiter().GetResult();
            if (publishFlag == false)
            {
                localErrorMessages.Add("   " + $"Due to model error(s) the hot spot is ignored: {hotSpot.Name}");
                errorMessages.AddRange(localErrorMessages);
            }
        }

        // Diagnostics are written only when at least one hot spot had an error; warnings alone
        // produce no output.
        if(errorFlag == true)
        {
            foreach (string message in errorMessages)
            {
                Logger.WriteLine(message);
            }
            Logger.WriteLine($"{DateTime.Now:T} Finishing geometric hot spot model verification.");
            // Writes the trailing separator line matching the leading blank entry.
            Logger.WriteLine(null);
        }
    }

    /// <summary>
    /// Sets the element properties for the subsequent verification of the geometric model.
    /// </summary>
    /// <param name="elementProperties">The element properties retrieved from the
    /// <see cref="SestraElementProperties"/> message received from the network. The property
    /// <see cref="SestraElementProperties.InternalElementId">InternalElementId</see> must contain a valid value.</param>
    public void SetElementProperties(SestraElementProperties elementProperties)
    {
        /*
         * Store element properties by internal element number
         */
        ISesamCoreElement element = elementProperties.Element;
        ISesamCoreMaterial material = elementProperties.Material;
        int internalElementId = elementProperties.InternalElementId;
        // Keyed by internal element id; a repeated message for the same element replaces the
        // earlier entry.
        elementPropertiesTable[internalElementId] = elementProperties;
        /*
         * Create <see cref="ISesamCoreElementStressComputer"/> for each element and store by internal element number
         */
        ISesamCoreElementStressComputer stressComputer = SesamCoreElementStressComputerFactory.Create(element, material);
        // Stored by internal id because BuildHotSpot looks up stress computers by the ids of the
        // check point's connected elements.
        stressComputers[internalElementId] = stressComputer;
        /*
         * Create the result point specifications. Two different specifications depending on Sesam core context.
         * Finally, use the per element result specification to prepare for geometric verification
         */
        if (sesamCoreContext == SesamCoreContext.Unconstrained)
        {
            // The result point coordinates depend on the core context; this field is fixed to
            // Constrained, so this branch runs only if that initializer changes.
            IElementStressResultSpecification resultPointsUnconstrained = stressComputer.ResultPointSpecification(Rdielcor.GetTheStandardUnitDomainResultPointCoordinatesOfSesamB(element.ElementType));
            // The specification is also written back to the properties object, because
            // BuildHotSpot reads it from there in the unconstrained case.
            resultSpecs[internalElementId] = elementProperties.ResultSpecification = resultPointsUnconstrained;
        }
        else
        {
            IElementStressResultSpecification resultPointsConstrained = stressComputer.ResultPointSpecification(Rdielcor.GetTheStandardUnitDomainResultPointCoordinatesOfSesamA(element.ElementType, sesamCoreContext));
            resultSpecs[internalElementId] = elementProperties.ResultSpecification = resultPointsConstrained;
        }
        // Remove this external element number from pending collection
        _ = pendingHotSpotCheckElementsExternal.TryRemove(elementProperties.ExternalElementId, out byte _);
    }

    private Dictionary<string, HotspotModel> hotspots;

    private ILookup<int, ElementCheckPointInHotspot> elementCheckPointsByElementId;

    private ElementDisplacementCompletedMessage elementDisplacementCompletionMessage;

    private HotSpotBuilder[] hotSpotBuilders;

    private class HotSpotBuilder
    {
        private readonly SifHotSpotJson hotSpotModel;
        private readonly ISnCurveLibrary snCurveLibrary;
        private readonly IUnitAdapter unitAdapter;
        private readonly NodeMapper<StressTypeKFactorsSpecification> nodeMapperStressTypeKFactors;

        private HotspotModel hotSpot;

        private int internalNodeId;

        public HotSpotBuilder(SifHotSpotJson hotSpotModel, ISnCurveLibrary snCurveLibrary, IUnitAdapter unitAdapter, NodeMapper<StressTypeKFactorsSpecification> nodeMapperStressTypeKFactors)
        {
            this.hotSpotModel = hotSpotModel;
            this.snCurveLibrary = snCurveLibrary;
            this.unitAdapter = unitAdapter;
            this.nodeMapperStressTypeKFactors = nodeMapperStressTypeKFactors;
        }

        public SifHotSpotJson HotSpotModel => hotSpotModel;

        public bool IsCreated => hotSpot != null;

        public HotspotModel HotSpot => hotSpot;

        public void UpdateElementProperties(SestraElementProperties elementProperties, ConcurrentDictionary<int, ISesamCoreElementStressComputer> stressComputers, SesamCoreContext sesamCoreContext, IFiniteElementModelInfo modelInfo)
        {
            // Each builder keeps only the elements of its own patch; other elements are ignored.
            if (!hotSpotModel.HotSpotPatch.Elements.Contains(elementProperties.ExternalElementId))
            {
                return;
            }
            _ = propertiesOnExternalElementId[elementProperties.ExternalElementId] = elementProperties;
            // Tries to build after every accepted element; it returns null until all patch
            // elements have properties.
            _ = BuildHotSpot(stressComputers, sesamCoreContext, modelInfo);
        }

        private readonly ConcurrentDictionary<int, SestraElementProperties> propertiesOnExternalElementId = new();

        public void SetInternalNodeId(int internalNodeId)
        {
            this.internalNodeId = internalNodeId;
        }

        private static void AssignSCFsToCheckPoint(IFatigueCheckPointHotSpot checkPoint, NodeMapper<StressTypeKFactorsSpecification> nodeMapperStressTypeKFactors)
        {
            StressTypeKFactorsSpecification stressTypeKFactors = nodeMapperStressTypeKFactors.FindAssignedObjectForNode(checkPoint.HotSpotNodeNumber);
            if (stressTypeKFactors != null)
            {
                checkPoint.SetStressTypeKFactor(stressTypeKFactors.GetStressTypeKFactors());
            }
        }

        private HotspotModel BuildHotSpot(ConcurrentDictionary<int, ISesamCoreElementStressComputer> stressComputers, SesamCoreContext sesamCoreContext, IFiniteElementModelInfo modelInfo)
        {
            if (hotSpot != null)
            {
                // Later element updates cannot change a hot spot once it exists.
                return hotSpot; // Hot spot models are built only once
            }
            /*
             * Create the normal line specification
             */
            IWeldNormalLine weldNormalLine = CreateWeldNormalLine();
            /*
            * Create the weld line specification
            */
            Sif.CapacityModel.WeldLine weldLine = new Sif.CapacityModel.WeldLine(
                [hotSpotModel.WeldDirection.Vector.X, hotSpotModel.WeldDirection.Vector.Y, hotSpotModel.WeldDirection.Vector.Z]);
            /*
             * Complete the hot spot data via the associated element properties, see
             * <see cref="UpdateElementProperties(SestraElementProperties, ConcurrentDictionary{int, ISesamCoreElementStressComputer}, SesamCoreContext, IFiniteElementModelInfo)"/>
             * Note: Because Sestra may use R-elements an element may not be associated with the hot spot.
             * Only when it has been possible to construct all hot spots is the hot spot node completed.
             */
            if (hotSpotModel.HotSpotPatch.Elements.All(e => propertiesOnExternalElementId.ContainsKey(e)))
            {
                /*
                 * Create hot spot data specification, which requires all elements in the hot spot model having membership
                 * of a per specification grouping established via the 
                 * <see cref="UpdateElementProperties(SestraElementProperties, ConcurrentDictionary{int, ISesamCoreElementStressComputer}, SesamCoreContext, IFiniteElementModelInfo)"/>
                 * method.
                 */
                List<int> startNodesInternal = [];
                List<int> startNodesExternal = [];
                foreach (int externalNodeId in hotSpotModel.HotSpotPatch.StartNodes)
                {
                    // A start node missing from the model gives a negative internal id, which is
                    // passed on unchecked.
                    startNodesInternal.Add(modelInfo.GetInternalNodeId(externalNodeId));
                    startNodesExternal.Add(externalNodeId);
                }
                List<int> elementsInternal = [];
                List<int> elementsExternal = [];
                foreach (int externalElementId in hotSpotModel.HotSpotPatch.Elements)
                {
                    elementsInternal.Add(propertiesOnExternalElementId[externalElementId].InternalElementId);
                    elementsExternal.Add(externalElementId);
                }
                int checkPointId = hotSpotModel.HotSpot.CheckPointId;
                int nodeExternal = hotSpotModel.HotSpot.Node;
                int nodeInternal = modelInfo.GetInternalNodeId(nodeExternal);
                // The same hot spot is described twice, once in internal and once in external
                // numbering, in matching list order.
                HotSpotData hotSpotDataElecor = new(nodeInternal, elementsInternal, startNodesInternal);
                HotSpotData hotSpotDataElgnam = new(nodeExternal, elementsExternal, startNodesExternal);
                HotSpotDataSpecification hotSpotData = new(checkPointId, hotSpotDataElecor, hotSpotDataElgnam);

                List<ISifData> listOfSifGelmnt1 = GetListOfGelmnt1().ToList();
                SortedDictionary<int, List<double>> listOfElementNodeThicknesses = GetListOfElementNodeThicknesses();
                PointComparer pointComparer = new();
                // Elements sharing a node each list its coordinates; the comparer keeps one point
                // per node id.
                Point[] nodes = [.. propertiesOnExternalElementId.Values.SelectMany(p => p.Element.NodeCoordinates).Distinct(pointComparer)];
                SesamFatigueHotSpotPatchType patchType = hotSpotModel.HotSpotPatch.PatchType;
                SortedDictionary<int, ISifData> sortedListOfSifGcoord = GetSortedListOfSifGcoord(listOfSifGelmnt1, nodes);
                IFatigueCheckPointHotSpotFiniteElementData hotSpotFiniteElementData = FatigueCheckPointHotSpotFiniteElementDataFactory.Create(listOfSifGelmnt1, sortedListOfSifGcoord, listOfElementNodeThicknesses);
                IFatigueCheckPointHotSpotGeometryOptions hotspotGeometryOptions = FatigueCheckPointHotSpotGeometryOptionsFactory.Create(
                    patchType, SesamFatigueHotSpotExtrapolationType.Goal, SesamFatigueHotSpotInterpolationType.NangleInwardLinear);
                HotSpotDefinitionJson hotSpotDefinition = hotSpotModel.HotSpotDefinition;
                IFatigueCheckPointHotSpotOptions hotSpotOptions = FatigueCheckPointHotSpotOptionsFactory.Create(
                    FatigueCheckPointSpecificationFactory.Create(
                        hotSpotDefinition.HotSpotType, hotSpotDefinition.HotSpotMethod, hotSpotDefinition.Alpha.Method, hotSpotDefinition.Alpha.Value,
                        hotSpotDefinition.AngularTolerance.Unit, hotSpotDefinition.AngularTolerance.Angle
                        ),
                    hotspotGeometryOptions, hotSpotFiniteElementData);
                /*
                 * Create the check point specification
                 */
                List<SnCurveJson> sectorDefinitions = hotSpotDefinition.SnCurve;
                SnCurveJsonBase singleSnCurve = hotSpotDefinition.SingleSnCurve;
                /*
                 * Create the finite element check point
                 */
                FatigueCheckPointHotSpotAnalysisSpecification checkPointSpecification;
                // Plate uses side A and the Havncond check, Round uses side X and Rrncond; any
                // other type throws.
                switch (hotSpotModel.HotSpotDefinition.HotSpotType)
                {
                    case SesamFatigueHotSpotType.Plate:
                        checkPointSpecification = new FatigueCheckPointHotSpotAnalysisSpecification(
                            hotSpotData, hotSpotOptions, SesamFatigueElementCheck.Havncond, SesamFatigueCheckPointSide.A, weldNormalLine, weldLine);
                        break;
                    case SesamFatigueHotSpotType.Round:
                        checkPointSpecification = new FatigueCheckPointHotSpotAnalysisSpecification(
                            hotSpotData, hotSpotOptions, SesamFatigueElementCheck.Rrncond, SesamFatigueCheckPointSide.X, weldNormalLine, weldLine);
                        break;
                    default:
                        throw new ApplicationException($"{nameof(HotSpotCheckPreparationNode)}.CreateTheHotSpot: Unknown method.");
                }
                IFatigueCheckPointHotSpot fatigueCheckPoint = FatigueCheckPointFactory.CreateCheckPointHotSpot(
                    checkPointSpecification, snCurveLibrary, unitAdapter, sesamCoreContext, SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.NotActive);
                /*
                 * Set the stress result point specifications for the hot spot
                 */
                IList<int> connectedElements = fatigueCheckPoint.ConnectedElements;
                SortedDictionary<int, ISesamCoreElementStressComputer> computersConnected = new();
                // Unconstrained uses per-element result specifications keyed by external id;
                // otherwise stress computers of the connected elements are used, and connected
                // elements without a computer are skipped.
                if (sesamCoreContext == SesamCoreContext.Unconstrained)
                {
                    SortedDictionary<int, IElementStressResultSpecification> resultSpecifications = new();
                    foreach (int elementId in hotSpotModel.HotSpotPatch.Elements)
                    {
                        IElementStressResultSpecification resultSpec = propertiesOnExternalElementId[elementId].ResultSpecification;
                        resultSpecifications.Add(elementId, resultSpec);
                    }
                    fatigueCheckPoint.SetResultSpecifications(resultSpecifications);
                }
                else
                {
                    foreach (int elementId in connectedElements)
                    {
                        if (stressComputers.TryGetValue(elementId, out ISesamCoreElementStressComputer stressComputer))
                        {
                            computersConnected.Add(elementId, stressComputer);
                        }
                    }
                    fatigueCheckPoint.SetResultSpecifications(computersConnected);
                }
                // Stress type K-factors are applied only when one is assigned to the hot spot
                // node; otherwise the check point keeps its defaults.
                AssignSCFsToCheckPoint(fatigueCheckPoint, nodeMapperStressTypeKFactors);
                /*
                 * Create the hotspot model, restricting it to the elements connected elements
                 */
                hotSpot = new HotspotModel
                {
                    Name = hotSpotModel.Name,
                    CheckPointId = hotSpotModel.HotSpot.CheckPointId,
                    ExternalNodeId = hotSpotModel.HotSpot.Node,
                    FatigueCheckPoint = fatigueCheckPoint,
                    SectorDefinitions = sectorDefinitions,
                    SingleSnCurve = singleSnCurve,
                    ElementStressComputers = computersConnected,
                    ElementPropertiesOnInternalId = new()
                };
                foreach (KeyValuePair<int, SestraElementProperties> keyValue in propertiesOnExternalElementId)
                {
                    hotSpot.ElementPropertiesOnInternalId[keyValue.Value.InternalElementId] = keyValue.Value;
                }
                return hotSpot;
            }
            return null;
        }

        private IEnumerable<ISifData> GetListOfGelmnt1()
        {
            foreach (int elementId in hotSpotModel.HotSpotPatch.Elements)
            {
                double[] gelmnt1 = propertiesOnExternalElementId[elementId].Gelmnt1;
                yield return SifDataFactory.Create("GELMNT1 ", gelmnt1);
            }
        }

        private SortedDictionary<int, List<double>> GetListOfElementNodeThicknesses()
        {
            SortedDictionary<int, List<double>> listOfElementNodeThicknesses = new();
            foreach (int elementId in hotSpotModel.HotSpotPatch.Elements)
            {
                // Add throws if two patch elements share an internal id.
                listOfElementNodeThicknesses.Add(propertiesOnExternalElementId[elementId].InternalElementId, [.. propertiesOnExternalElementId[elementId].Element.NodeThicknesses]);
            }
            return listOfElementNodeThicknesses;
        }

        private SortedDictionary<int, ISifData> GetSortedListOfSifGcoord(List<ISifData> listOfSifGelmnt1, Point[] nodes)
        {
            SortedDictionary<int, ISifData> listOfSifGcoord = new();
            foreach (ISifData sifgelmnt1 in listOfSifGelmnt1)
            {
                // Each node gets one GCOORD record, the first time its id appears across the patch
                // elements.
                Gelmnt1 cached = new(sifgelmnt1.Data, false);
                int[] nodeIds = cached.Nodin;
                for (int i = 0; i < nodeIds.Length; i++)
                {
                    int nodeId = nodeIds[i];
                    if (!listOfSifGcoord.ContainsKey(nodeId))
                    {
                        // FirstOrDefault returns null when no collected coordinate matches the
                        // node id, and the line below would then throw.
                        Point node = nodes.FirstOrDefault(n => n.Id == nodeId);
                        ISifData sifGcoord = SifDataFactory.Create("GCOORD  ", [5, nodeId, node.X, node.Y, node.Z]);
                        listOfSifGcoord.Add(nodeId, sifGcoord);
                    }
                }
            }
            return listOfSifGcoord;
        }

        private IWeldNormalLine CreateWeldNormalLine()
        {
            return WeldNormalLineFactory.Create(
                hotSpotModel.Name,
                [hotSpotModel.WeldNormalLine.Vector.X, hotSpotModel.WeldNormalLine.Vector.Y, hotSpotModel.WeldNormalLine.Vector.Z]);
        }
    }

    /// <summary>
    /// A comparer used to compare two <see cref="Point"/> instances by their identifier.
    /// </summary>
    /// <remarks>
    /// The comparer is relevant for de-duplication of the node coordinates of the elements in a hot spot patch.
    /// </remarks>
    private class PointComparer : IEqualityComparer<Point>
    {
        public bool Equals(Point p1, Point p2)
        {
            return p1.Id == p2.Id;
        }

        public int GetHashCode(Point point)
        {
            // The hash must depend only on Id to stay consistent with Equals.
            return point.Id.GetHashCode();
        }
    }

    private void IndexCheckPointElements()
    {
        elementCheckPointsByElementId = hotspots.Values.SelectMany(
                hs => hs.FatigueCheckPoint.FatigueCheckPointElements.Select(
                    cpe => new ElementCheckPointInHotspot(cpe.Key, hs, cpe.Value))).ToLookup(hs => hs.ElementId, hs => hs);
    }

    private class ElementCheckPointInHotspot
    {
        public ElementCheckPointInHotspot(int elementId, HotspotModel hotspot, IFatigueCheckPointElement checkPointElement)
        {
            ElementId = elementId;
            FatigueCheckPointElement = checkPointElement;
            HotSpot = hotspot;
        }

        public int ElementId { get; }
        public HotspotModel HotSpot { get; }
        public IFatigueCheckPointHotSpot FatigueCheckPointHotSpot => HotSpot?.FatigueCheckPoint;
        public IFatigueCheckPointElement FatigueCheckPointElement { get; }
    }
}
