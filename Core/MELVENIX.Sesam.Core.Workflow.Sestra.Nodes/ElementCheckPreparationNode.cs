using System.Collections.Concurrent;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;
using MELVENIX.Sesam.Core.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

/// <summary>
/// The element check preparation node
/// </summary>
/// <seealso cref="MELVENIX.Sesam.Core.Workflow.Network.Nodes.AnalysisNetworkNode" />
public class ElementCheckPreparationNode : AnalysisNetworkNode
{
    /// <summary>
    /// The snCurveLibrary is used to resolve SN curve ids from the SIF input
    /// </summary>
    private readonly ISnCurveLibrary snCurveLibrary;
    /// <summary>
    /// The unit adapter contains unit conversion factors from metric to SAP at solve time
    /// </summary>
    private readonly IUnitAdapter unitAdapter;
    private readonly ElementMapper<StressTypeKFactorsSpecification> stressTypeKFactorsAssignments;
    /// <summary>
    /// The deserialized json screening model, it includes all the current screening elements.
    /// </summary>
    private readonly SifScreeningModelJson screeningModel;
    /// <summary>
    /// Gets the time history directive.
    /// </summary>
    /// <value>
    /// The time history directive.
    /// </value>
    public TimeHistoryFatigueTime TimeHistoryDirective { get; }

    private readonly SesamCoreContext sesamCoreContext;
    private readonly SesamFatigueCheckPointElementMethod elementScreeningMethod;

    /// <summary>
    /// The last received element displacement completion message.
    /// </summary>
    private ElementDisplacementCompletedMessage? elementDisplacementCompletionMessage;

    /// <summary>
    /// The element properties table. Internal _element_ numbers as key
    /// </summary>
    private readonly ConcurrentDictionary<int, SestraElementProperties> elementPropertiesTable = [];
    /// <summary>
    /// The stress computers, 
    /// note: we need to access all instances in <see cref="ProcessCompletionMessage"/> when
    /// all element displacements have been computed, hence we must store them all (for any seq. time step)
    /// </summary>
    private readonly ConcurrentDictionary<int, ISesamCoreElementStressComputer> stressComputers = [];
    /// <summary>
    /// The result specs.
    /// </summary>
    private readonly ConcurrentDictionary<int, IElementStressResultSpecification> resultSpecs = [];
    private readonly SesamFatigueSectorMethod sectorMethod;
    private readonly bool useWeldNormalLine;
    private readonly double sectorAngleDegrees;
    private readonly HashSet<int>? activeCheckpointIds;

    /// <summary>
    /// The pending element check creations, pending StressTypeKFactorAssignment handling. Ext element number is used as key.
    /// this collection is used once to populate the data <c>elementChecksInternal</c>
    /// </summary>
    private readonly ConcurrentDictionary<int, List<ElementCheck>> pendingElementChecksExternal = [];

    /// <summary>
    /// The element checks. Int element # is used as key.
    /// </summary>
    private readonly ConcurrentDictionary<int, List<ElementCheck>> elementChecksInternal = [];

    /// <summary>
    /// Initializes a new instance of the <see cref="ElementCheckPreparationNode" /> class.
    /// </summary>
    /// <param name="screeningModel">The screening model.</param>
    /// <param name="snCurveLibrary">The snCurveLibrary is used to resolve SN curve ids from the SIF input.</param>
    /// <param name="unitAdapter">The unit adapter contains unit conversion factors from metric to SAP at solve time.</param>
    /// <param name="stressTypeKFactorsAssignments">The stress type k-factor assignments.</param>
    /// <param name="timeHistoryDirective"></param>
    /// <exception cref="System.Exception"></exception>
    public ElementCheckPreparationNode(
        SifScreeningModelJson screeningModel,
        ISnCurveLibrary snCurveLibrary,
        IUnitAdapter unitAdapter,
        ElementMapper<StressTypeKFactorsSpecification> stressTypeKFactorsAssignments,
        SesamCoreContext sesamCoreContext,
        SesamFatigueCheckPointElementMethod elementScreeningMethod,
        SesamFatigueSectorMethod sectorMethod,
        bool useWeldNormalLine,
        double sectorAngleDegrees,
        TimeHistoryFatigueTime timeHistoryDirective,
        bool peakAndValley,
        HashSet<int>? activeCheckpointIds = null)
        : base(false)
    {
        this.snCurveLibrary = snCurveLibrary;
        this.unitAdapter = unitAdapter;
        this.stressTypeKFactorsAssignments = stressTypeKFactorsAssignments;
        this.screeningModel = screeningModel;
        this.sesamCoreContext = sesamCoreContext;
        this.elementScreeningMethod = elementScreeningMethod;
        this.sectorMethod = sectorMethod;
        this.useWeldNormalLine = useWeldNormalLine;
        this.sectorAngleDegrees = sectorAngleDegrees;
        this.activeCheckpointIds = activeCheckpointIds;
        this.TimeHistoryDirective = timeHistoryDirective;

        // Checks are built before any action is defined, so the pending map is already filled when
        // the first element properties message arrives and can be remapped.
        this.BuildElementChecks();
        
        this.DefineAction<SestraElementProperties>(this.SetElementProperties, null);
        // Only one input path is wired: either a single displacement completion message that
        // publishes every element, or one principal stress message per element. The other message
        // type has no action on this node.
        if (!peakAndValley)
        {
            this.DefineAction<ElementDisplacementCompletedMessage>(this.ProcessCompletionMessage, this.ReadyForComplete);
        }
        else
        {
            // A stress message is accepted only once its element's checks sit under the internal
            // id, which happens only after that element's properties were handled.
            this.DefineAction<ElementPrincipalStress>(this.ProcessStressTimeSeries, this.ElementPropertiesReceived);
        }

        this.DefineOutput<ElementPrincipalStressChecks>();
        this.DefineOutput<ElementChecks>();
    }

    /// <summary>
    /// Processes the time-history intervals mapping to internal elements and producing element checks.
    /// </summary>
    /// <param name="completionMessage">The completion message, containing result location for all elements.</param>
    private void ProcessCompletionMessage(ElementDisplacementCompletedMessage completionMessage)
    {
        // The message is stored on the node. Each published ElementChecks refers to this same
        // instance.
        this.elementDisplacementCompletionMessage = completionMessage;
        // Only elements whose checks were remapped are published. By the ReadyForComplete gate
        // that is every element that had screening checks, each published once with the same
        // completion message.
        foreach (var entry in this.elementChecksInternal)
        {
            var internalElementId = entry.Key;
            // The lookup results are not checked here, so a missing entry reaches the published
            // ElementChecks as null. The time series path throws in the same situation.
            this.elementPropertiesTable.TryGetValue(internalElementId, out var elementProperties);
            this.stressComputers.TryGetValue(internalElementId, out var computer);

            var checks = new ElementChecks
            {
                InternalElementId = internalElementId,
                Checks            = entry.Value,
                CompletionMessage = this.elementDisplacementCompletionMessage,
                ElementProperties = elementProperties,
                StressComputer = computer,
                TimeSeriesInterval = this.TimeHistoryDirective
            };

            // See analogous code in ElementDispacementNode.ProcessCompletionMessage. 
            // There, this has the same shape (GetAwaiter().GetResult()) to avoid blocking mechanism
            // with calling thread.
            this.PublishAsync(checks).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Determines whether the node is ready for complete.
    /// Condition: all (distinct) elements have been processed
    /// </summary>
    /// <returns></returns>
    private bool ReadyForComplete(ElementDisplacementCompletedMessage completionMessage)
    {
        // Completion gates only on the pending map being empty, meaning every check was moved
        // under an internal element id by SetElementProperties. A screening element whose external
        // id never arrives in element properties keeps this false forever.
        return this.pendingElementChecksExternal.IsEmpty; // all elements have for sure been processed.
    }

    /// <summary>
    /// Sets the element properties.
    /// </summary>
    /// <param name="elementProperties">The element properties.</param>
    private void SetElementProperties(SestraElementProperties elementProperties)
    {
        var element = elementProperties.Element;
        var material = elementProperties.Material;
        var internalElementId = elementProperties.InternalElementId;
        // A repeated internal id replaces the earlier properties and, further down, the earlier
        // stress computer and result specification.
        this.elementPropertiesTable[internalElementId] = elementProperties;
        var stressComputer = SesamCoreElementStressComputerFactory.Create(element, material);
        var rs = stressComputer.ResultPointSpecification(
                                    Rdielcor.GetTheStandardUnitDomainResultPointCoordinatesOfSesamA(element.ElementType, this.sesamCoreContext));
        // The specification is stored in the node's table and on the incoming properties object,
        // so checks that hold that object see it as well.
        elementProperties.ResultSpecification = this.resultSpecs[internalElementId] = rs;

        var externalElementId = elementProperties.ExternalElementId;
        // Properties are attached while the checks are still keyed by external id. If the element
        // has no screening checks, nothing is attached, nothing is remapped, and the properties
        // and computer are still stored.
        this.PopulatePendingCheckProperties(externalElementId, elementProperties);

        this.stressComputers[internalElementId] = stressComputer;

        // Remapping runs last, after the properties, result specification and stress computer are
        // stored. Once the checks are visible under the internal id, ElementPropertiesReceived
        // lets stress messages through, and ProcessStressTimeSeries then expects both lookups to
        // succeed.
        RemapPendingToActive(externalElementId, internalElementId, pendingElementChecksExternal, elementChecksInternal);
    }

    /// <summary>
    /// Moves checks for an external element from the pending (external-id keyed) map
    /// to the active (internal-id keyed) map.  Returns <c>true</c> when the external
    /// key was found and remapped.
    /// </summary>
    internal static bool RemapPendingToActive(
        int externalElementId,
        int internalElementId,
        ConcurrentDictionary<int, List<ElementCheck>> pending,
        ConcurrentDictionary<int, List<ElementCheck>> active)
    {
        // Copy to the active map before removing from pending, so the checks are always reachable
        // through one map or the other. Removal is what lets ReadyForComplete turn true.
        if (pending.TryGetValue(externalElementId, out var checks))
        {
            active[internalElementId] = checks;
            // The removal result is ignored because the entry was just found. A second call for
            // the same external id then returns false and leaves the active map unchanged.
            _ = pending.TryRemove(externalElementId, out _);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Populate pending element ElementCheck's properties when the element properties have arrived
    /// </summary>
    /// <param name="externalElementId">Element id from model (before resequence)</param>
    /// <param name="elementProperties">Element properties</param>
    private void PopulatePendingCheckProperties(int externalElementId, SestraElementProperties elementProperties)
    {
        if (this.pendingElementChecksExternal.TryGetValue(externalElementId, out var checks))
        {
            foreach (var check in checks)
            {
                // Every check on the element shares the same properties instance. No copy is made
                // here.
                check.ElementProperties = elementProperties;
            }
        }
    }

    /// <summary>
    /// Builds the element checks.
    /// One for each screening element stored in the deserialized json screening model
    /// </summary>
    private void BuildElementChecks()
    {
        foreach (var screeningElement in this.screeningModel.ScreeningElements)
        {
            // Skip checkpoints not in the active set.
            if (this.activeCheckpointIds != null && !this.activeCheckpointIds.Contains(screeningElement.CheckPointId))
                continue;

            // Use external Element id here, pending internal element id
            var elementId = screeningElement.Element;
            // Building runs from the constructor before any message is handled, so this check and
            // add pair does not race with the handlers.
            if (!this.pendingElementChecksExternal.ContainsKey(elementId))
            {
                this.pendingElementChecksExternal[elementId] = [];
            }

            var elementCheck = new ElementCheck(
                                               elementScreening: screeningElement,
                                               checkPointNumber: screeningElement.CheckPointId,
                                               snCurveLibrary: this.snCurveLibrary,
                                               unitAdapter: this.unitAdapter,
                                               stressTypeKFactorsAssignments: this.stressTypeKFactorsAssignments,
                                               sesamCoreContext: this.sesamCoreContext,
                                               elementScreeningMethod: this.elementScreeningMethod,
                                               sectorMethod: this.sectorMethod,
                                               useWeldNormalLine: this.useWeldNormalLine,
                                               sectorAngleDegrees: this.sectorAngleDegrees);
            this.pendingElementChecksExternal[elementId].Add(elementCheck);
        }
    }

    /// <summary>
    /// Processes the time-history intervals mapping to internal elements and producing element checks.
    /// One message for each element and its time series (which is in the [stresses] object
    /// </summary>
    /// <param name="stresses">The stresses.</param>
    /// <exception cref="System.Exception">
    /// </exception>
    private void ProcessStressTimeSeries(ElementPrincipalStress stresses)
    {
        var internalElementId = stresses.InternalElementId;
        // This cannot fail when the ElementPropertiesReceived gate was passed, since that gate
        // tests the same key. It is kept for calls that arrive without the gate.
        if (!this.elementChecksInternal.TryGetValue(internalElementId, out var checks))
        {
            throw new Exception($"The element checks for internal element id {internalElementId} could not be found.");
        }

        // Both are stored before the remap that opens the gate, so a failure here means properties
        // were never handled for this internal id.
        if (!this.elementPropertiesTable.TryGetValue(internalElementId, out var elementProperties) ||
            !this.stressComputers.TryGetValue(internalElementId, out var computer))
        {
            throw new Exception($"Insufficient information available for element with internal element id {internalElementId}");
        }

        var spanCheckTimeHistories = new ElementPrincipalStressChecks
        {
            ElementPrincipalStress = stresses,
            Checks         = checks,
            ElementProperties = elementProperties,
            StressComputer = computer,
        };

        // See analogous code in ElementDispacementNode.ProcessCompletionMessage. 
        // There, this has the same shape (GetAwaiter().GetResult()) to avoid blocking mechanism
        // with calling thread.
        this.PublishAsync(spanCheckTimeHistories).GetAwaiter().GetResult();
    }

    private bool ElementPropertiesReceived(ElementPrincipalStress elementPrincipalStress)
    {
        var internalElementId = elementPrincipalStress.InternalElementId;
        return this.elementChecksInternal.ContainsKey(internalElementId);
    }
}
