/*
 * Turns nodal displacements into per-element peak-and-valley sequences of hot-spot principal
 * stress and pushes them down the post-processing pipeline. OnElementInitialized registers
 * elements, optionally filtered by screening ids. CompleteModel then builds a fatigue check-point
 * element and an optional CSV writer for each one, and every stress computation needs these.
 * Displacements arrive in one of two ways: one result case at a time for all elements (Instance,
 * finished by Complete), or as a whole time series per element (CompleteModelTimeSeries, finished
 * by CompleteTimeSeries). Both paths compute stresses at the check point's result points, keep
 * only steps inside the start/end window, and feed each principal-stress value into its own
 * PeaksAndValleys tracker.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Sestra.Utilities;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;
using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.Sif.FiniteElement.Model;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Workflow.Sestra;

/// <summary>
/// Implements both the streaming element-instance interface and the model time-series completion
/// interface, so either input path uses the same per-element registrations.
/// </summary>
public  class PeakAndValleyInstanceAndCompletion
    : SestraElementCompletionBase
    , ISestraElementInstance
    , IModelTimeSeriesCompletion
{
    private readonly List<Assignment<StressTypeKFactorsSpecification>> stressTypeKFactorsSpecifications;
    private readonly ElementMapper<StressTypeKFactorsSpecification>? stressTypeKFactorsAssignments;
    private readonly ISnCurveLibrary snCurveLibrary;
    private readonly IUnitAdapter unitAdapter;
    private readonly SesamCoreContext sesamCoreContext;
    private readonly SesamFatigueCheckPointElementMethod elementScreeningMethod;
    private readonly FatigueCheckPointSpecificationSestra checkPointElementAnalysisSpecification;
    private readonly string workingDirectory;
    private readonly int numberOfThreadsForStressCalculation;
    private readonly double startTime;
    private readonly double endTime;
    /// <summary>
    /// Keyed by external element id and consulted only when the screening method is not Default; a
    /// null argument becomes an empty map, so lookups fall back to the plain check point.
    /// </summary>
    private readonly Dictionary<int, IWeldNormalLine> weldNormalLinesPerExternalElement;
    /// <summary>
    /// Null means no filtering, so every initialized element is kept.
    /// </summary>
    private readonly HashSet<int>? screeningElementIds;
    /// <summary>
    /// firstTimeStep, lastTimeStep and numberOfTimeStepsGlobal are updated only by the streaming
    /// Instance path and are reported in Complete.
    /// </summary>
    private double firstTimeStep;
    private double lastTimeStep;
    private int numberOfTimeStepsGlobal;
    private CheckPointIdLookup? checkPointIdLookup;
    private readonly ConcurrentDictionary<int, SestraElementProperties> elementPropertiesOnInternalElementId = new();
    private readonly ConcurrentDictionary<int, ISesamCoreElementStressComputer> stressComputersOnInternalElementId = new();
    /// <summary>
    /// Internal element id, then result point id, then principal-stress index, then tracker. The
    /// inner dictionaries are plain because, within one Instance call, each element's entry is
    /// updated by a single parallel iteration.
    /// </summary>
    private readonly ConcurrentDictionary<int, Dictionary<int, Dictionary<int, PeaksAndValleys>>> peaksAndValleysOnInternalElementId = new();
    private readonly ConcurrentDictionary<int, CsvWriter> csvWritersOnElement = new();
    private readonly ConcurrentDictionary<int, IFatigueCheckPointElement> fatigueCheckPoints = new();

    /// <summary>
    /// Defaults to a null-object observer, so ComputeStressAtResultPoints can call it without a
    /// null check; in the streaming path it may be invoked from several threads at once.
    /// </summary>
    public IPrincipalStressHistoryObserver PrincipalStressHistoryObserver { get; set; } = new NullPrincipalStressHistoryObserver();

    public PeakAndValleyInstanceAndCompletion(IPostProcessingPipeline postProcessingPipeline, FatigueCheckPointSpecificationSestra checkPointElementAnalysisSpecification
        , List<Assignment<StressTypeKFactorsSpecification>> stressTypeKFactorsSpecification
        , ElementMapper<StressTypeKFactorsSpecification>? stressTypeKFactorsAssignments
        , ISnCurveLibrary snCurveLibrary
        , IUnitAdapter unitAdapter
        , SesamCoreContext sesamCoreContext
        , SesamFatigueCheckPointElementMethod elementScreeningMethod
        , int numberOfThreadsForStressCalculation
        , double startTime
        , double endTime
        , string workingDir
        , IEnumerable<int>? screeningElementIds
        , Dictionary<int, IWeldNormalLine>? weldNormalLinesPerExternalElement
        ) : base(postProcessingPipeline)
    {
        this.checkPointElementAnalysisSpecification = checkPointElementAnalysisSpecification;
        this.stressTypeKFactorsSpecifications = stressTypeKFactorsSpecification;
        this.stressTypeKFactorsAssignments = stressTypeKFactorsAssignments;
        this.snCurveLibrary = snCurveLibrary;
        this.unitAdapter = unitAdapter;
        this.sesamCoreContext = sesamCoreContext;
        this.elementScreeningMethod = elementScreeningMethod;
        // Sentinels: the first in-window time step replaces both through Math.Min and Math.Max. If
        // no step falls in the window, they stay at int.MaxValue and int.MinValue and are reported
        // that way by Complete.
        firstTimeStep = int.MaxValue;
        lastTimeStep = int.MinValue;
        this.startTime = startTime;
        this.endTime = endTime;
        this.weldNormalLinesPerExternalElement = weldNormalLinesPerExternalElement
            ?? new Dictionary<int, IWeldNormalLine>();
        this.numberOfThreadsForStressCalculation = numberOfThreadsForStressCalculation;
        this.workingDirectory = workingDir;
        // Copied into a HashSet for constant-time membership tests in OnElementInitialized.
        this.screeningElementIds = screeningElementIds is not null
            ? new HashSet<int>(screeningElementIds)
            : null;
    }

    /// <summary>
    /// Write-only; while it is null, the principal stress observer is never notified.
    /// </summary>
    public CheckPointIdLookup? CheckPointIdLookup { set => checkPointIdLookup = value; }

    /// <summary>
    /// Ends the streaming path in this order: it announces the step count (no temporary storage is
    /// used), pushes one ElementPrincipalStress per registered element covering the global
    /// first-to-last window, and then closes the CSV traces.
    /// </summary>
    public override void Complete()
    {
        Pipeline.Push(new TimeSeriesCompletedMessage
        {
            NumberOfTimeSteps = numberOfTimeStepsGlobal,
            SizeOfTemporaryStorageBytes = 0
        });

        foreach (var (elementId, peakAndValley) in peaksAndValleysOnInternalElementId)
        {
            var elementPrincipalStress = GetElementPrincipalStress(elementId, firstTimeStep, lastTimeStep, peakAndValley);
            Pipeline.Push(elementPrincipalStress);
        }

        DisposeCsvWriters();
    }

    /// <summary>
    /// Registers an element unless a screening set exists and lacks its external id. On a repeated
    /// call the properties are overwritten, while TryAdd keeps the first peak tracker and stress
    /// computer.
    /// </summary>
    protected override void OnElementInitialized(int internalElementId, SesamFiniteElementType elementType, SestraElementProperties elementProperties, ISesamCoreElement element, ISesamCoreMaterial material)
    {
        if (screeningElementIds is not null && !screeningElementIds.Contains(elementProperties.ExternalElementId))
            return;

        elementPropertiesOnInternalElementId[internalElementId] = elementProperties;
        peaksAndValleysOnInternalElementId.TryAdd(internalElementId, new ());
        stressComputersOnInternalElementId.TryAdd(internalElementId, SesamCoreElementStressComputerFactory.Create(element, material));
    }

    // Result cases come whole, keyed by node, from the streaming runner; the per-element form has no node ids.
    void ISestraElementInstance.Instance(int elementId, double[] rdresref, List<double[]> displacements, double conversionFactorLength) =>
        throw new NotSupportedException("Peak and valley displacements are taken per result case, from the streaming runner.");

    /// <summary>
    /// Handles one result case for all registered elements at once. Node displacements are
    /// converted first, and then the time is checked against the window; out-of-window cases return
    /// without touching any state.
    /// </summary>
    void ISestraElementInstance.Instance(double[] rdresref, IDictionary<int, double[]> rvnoddiss, double conversionFactorLength)
    {
        Dictionary<int, INodeDisplacement> nodeDisplacements = new();
        foreach (var (nodeNumber, displacement) in rvnoddiss)
        {
            // Cloned so the caller's array is not scaled in place; only the first three components
            // take the length factor, e.g. a factor of 1000 turns 0.002 into 2.
            double[] displacementWithUnitLengthConversion = (double[])displacement.Clone();
            for (int i = 0; i < 3; i++) // Do not change the 4 component.
                displacementWithUnitLengthConversion[i] = conversionFactorLength * displacement[i];
            nodeDisplacements.Add(nodeNumber, NodeResultFactory.CreateDisplacement(SifIndexFactory.Create(nodeNumber), displacementWithUnitLengthConversion));
        }

        IFiniteElementResultCase stressTimeStep = FiniteElementResultCaseFactory.Create(rdresref);

        if (!IsInInterval(stressTimeStep.TimeInstant, startTime, endTime))
            return;

        firstTimeStep = Math.Min(stressTimeStep.TimeInstant, firstTimeStep);
        lastTimeStep = Math.Max(stressTimeStep.TimeInstant, lastTimeStep);
        // Counted on the calling thread before the parallel loop starts, so it needs no
        // synchronization.
        numberOfTimeStepsGlobal++;

        // Elements run in parallel, at most numberOfThreadsForStressCalculation at a time. .NET
        // rejects 0 or values below -1 for this setting, and -1 means no limit.
        Parallel.ForEach(elementPropertiesOnInternalElementId,
            new ParallelOptions
            {
                MaxDegreeOfParallelism = numberOfThreadsForStressCalculation
            },
            element =>
            {
                List<INodeDisplacement> elementNodeDisplacements = new();
                foreach (int nodeNumber in element.Value.Element.NodeNumbers)
                {
                    // Throws KeyNotFoundException if the result case lacks any node of the
                    // element.
                    elementNodeDisplacements.Add(nodeDisplacements[nodeNumber]);
                }

                var stress = ComputeStressAtResultPoints(stressTimeStep, element.Key, elementNodeDisplacements);
                var peakAndValleysForElement = peaksAndValleysOnInternalElementId[element.Key];
                UpdatePeakAndValleysForElement(stress, peakAndValleysForElement);
            }
        );
    }

    /// <summary>
    /// Appends one time step's principal stresses to one element's trackers, creating result-point
    /// and index entries the first time they appear. The tracker for index k always receives the
    /// k-th principal-stress value, e.g. values [s1, s2] go to keys 0 and 1, so the sequences stay
    /// aligned across steps.
    /// </summary>
    private static void UpdatePeakAndValleysForElement(SortedDictionary<int, List<HotSpotPrincipalStressResult>> stress, Dictionary<int, Dictionary<int, PeaksAndValleys>> peakAndValleysForElement)
    {
        foreach (var (resultPointId, principalStressResultAtResultPoint) in stress)
        {
            if (!peakAndValleysForElement.TryGetValue(resultPointId, out Dictionary<int, PeaksAndValleys>? peakAndValleysForImperfection))
            {
                peakAndValleysForImperfection = new();
                peakAndValleysForElement.Add(resultPointId, peakAndValleysForImperfection);
            }

            // Both callers pass exactly one time step, so each result point must yield exactly one
            // result; any other count throws.
            if (principalStressResultAtResultPoint.Count != 1)
            {
                throw new System.InvalidOperationException(
                    $"Single-step call contract violated: expected exactly one HotSpotPrincipalStressResult "
                    + $"per result point, got {principalStressResultAtResultPoint.Count} for result point "
                    + $"{resultPointId}.");
            }

            int loadCombinationId = 0; // Single step -> one entry per result point.
            foreach (var principalStress in principalStressResultAtResultPoint[0].PrincipalStress)
            {
                if (!peakAndValleysForImperfection.TryGetValue(loadCombinationId, out PeaksAndValleys? peakAndValley))
                {
                    peakAndValley = new();
                    peakAndValleysForImperfection.Add(loadCombinationId, peakAndValley);
                }

                peakAndValley.AddToPeakAndValleys(principalStress);
                loadCombinationId++;
            }
        }
    }

    /// <summary>
    /// Builds the per-element fatigue check points. It must run after all elements are registered
    /// and before any stress is computed, because ComputeStressAtResultPoints indexes
    /// fatigueCheckPoints directly. Once ModelComplete is set it returns at once, so repeated calls
    /// do nothing.
    /// </summary>
    public override void CompleteModel()
    {
        if (ModelComplete)
            return;
        base.CompleteModel();
        foreach (var (internalElementId, elementProperties) in elementPropertiesOnInternalElementId)
        {
            // The element check and check-point side come from the analysis specification, and the
            // element line is left undefined.
            var elementAnalysisSpecification = new FatigueCheckPointElementAnalysisSpecification(checkPointElementAnalysisSpecification.ElementCheck, 
                checkPointElementAnalysisSpecification.CheckPointSide,
                ElementLine.Undefined,
                90d);

            var externalElementId = elementProperties.ExternalElementId;
            IFatigueCheckPointElement fatigueCheckPointElement;
            // The weld-normal-line overload is used only when a non-Default screening method is
            // set and a weld line exists for the element's external id; otherwise the plain
            // overload is used with the same method.
            if (elementScreeningMethod != SesamFatigueCheckPointElementMethod.Default
                && weldNormalLinesPerExternalElement.TryGetValue(externalElementId, out var weldNormalLine))
            {
                fatigueCheckPointElement = FatigueCheckPointFactory.CreateCheckPointElement(
                    internalElementId, weldNormalLine, elementAnalysisSpecification,
                    snCurveLibrary, unitAdapter, sesamCoreContext, elementScreeningMethod);
            }
            else
            {
                fatigueCheckPointElement = FatigueCheckPointFactory.CreateCheckPointElement(
                    internalElementId, elementAnalysisSpecification,
                    snCurveLibrary, unitAdapter, sesamCoreContext, elementScreeningMethod);
            }

            if (stressTypeKFactorsAssignments is not null)
                ElementFatigueCheckNode.SetStressTypeKFactor(internalElementId, stressTypeKFactorsAssignments, fatigueCheckPointElement);

            // Present for every registered element, since OnElementInitialized adds the stress
            // computer together with the properties.
            var elementStressComputer = stressComputersOnInternalElementId[internalElementId];
            // The check points depend on the element type and the element check; the adapter ties
            // them to this element's stress computer.
            var checkPoints = FatigueCheckPointElementCheckPoints.GetCheckPoints(elementStressComputer.ElementType, checkPointElementAnalysisSpecification.ElementCheck);
            fatigueCheckPointElement.SetResultAdapter(elementStressComputer, checkPoints);
            fatigueCheckPoints.TryAdd(internalElementId, fatigueCheckPointElement);

            // Creates one trace file per element, named by its external id, with a header built
            // from the result points and the screening strategy; DisposeCsvWriters closes these
            // writers.
            if (CsvWriterOptions.WriteToCsv)
            {
                var elementStressCsvWriter = new CsvWriter(Path.Combine(workingDirectory, $"ElementStresses_id_{elementProperties.ExternalElementId}.csv"));
                var screeningMethodForElement = ElementScreeningMethodStrategyFactory.Create(elementScreeningMethod);
                var header = ScreeningCsvWriter.BuildHeader(fatigueCheckPointElement.ResultPoints, screeningMethodForElement);
                elementStressCsvWriter.WriteHeader(header);
                csvWritersOnElement.TryAdd(internalElementId, elementStressCsvWriter);
            }
        }
    }

    /// <summary>
    /// True when any entry is a DefaultAssignment, whatever its value.
    /// </summary>
    public static bool HasDefaultKFactorsAssigned(List<Assignment<StressTypeKFactorsSpecification>> stressTypeKFactorsAssignments)
    {
        return stressTypeKFactorsAssignments.Any(a => a is DefaultAssignment<StressTypeKFactorsSpecification>);
    }

    /// <summary>
    /// Returns the value of the first DefaultAssignment, or null when there is none.
    /// </summary>
    public static StressTypeKFactorsSpecification? GetDefaultKFactorsSpecification(List<Assignment<StressTypeKFactorsSpecification>> stressTypeKFactorsAssignments)
    {
        return stressTypeKFactorsAssignments.OfType<DefaultAssignment<StressTypeKFactorsSpecification>>().FirstOrDefault()?.Value;
    }

    /// <summary>
    /// Processes the whole displacement history of one element and pushes its
    /// ElementPrincipalStress at once. Unlike the streaming path, it keeps its own first and last
    /// in-window times and leaves the global step fields untouched.
    /// </summary>
    void IModelTimeSeriesCompletion.CompleteModelTimeSeries(
        int internalElementId,
        Dictionary<int, NodeDisplacementTimeSeries> elementTimeSeries,
        IReadOnlyList<double> times)
    {
        if (!elementPropertiesOnInternalElementId.TryGetValue(internalElementId, out var elementProperties))
            return; // ignore elements not in screen

        // The step count comes from the first node's series. First() throws on an empty map, and
        // times and every node series must have at least this many entries.
        int numberOfLoadCombinations = elementTimeSeries.First().Value.TimeSeries.Count;

        var peakAndValleysForElement = peaksAndValleysOnInternalElementId[internalElementId];
        bool first = false;
        double firstTime = 0;
        double lastTime = 0;
        for (int i = 0; i < numberOfLoadCombinations; i++)
        {
            if (!IsInInterval(times[i], startTime, endTime))
                continue;

            // Builds a result case from the time and a 1-based step number, e.g. index 0 becomes
            // step 1.
            var resultCase = FiniteElementResultCaseFactory.Create(SimpleRdresref.Create(times[i], i + 1));

            // Records the time of the first in-window step, while each later in-window step
            // overwrites lastTime; if no step is in the window, both stay 0.
            if (!first)
            {
                firstTime = resultCase.TimeInstant;
                first = true;
            }

            lastTime = resultCase.TimeInstant;

            List<INodeDisplacement> elementNodeDisplacements = new();
            foreach (int nodeNumber in elementProperties.Element.NodeNumbers)
            {
                NodeDisplacementTimeSeries nodeDisplacement = elementTimeSeries[nodeNumber];
                elementNodeDisplacements.Add(NodeResultFactory.CreateDisplacement(SifIndexFactory.Create(nodeNumber), nodeDisplacement.TimeSeries[i]));
            }

            var stress = ComputeStressAtResultPoints(resultCase, internalElementId, elementNodeDisplacements);
            UpdatePeakAndValleysForElement(stress, peakAndValleysForElement);
        }

        var elementPrincipalStress2 = GetElementPrincipalStress(internalElementId, firstTime, lastTime, peakAndValleysForElement);
        Pipeline.Push(elementPrincipalStress2);
    }

    /// <summary>
    /// Finalizes an element's trackers into the pipeline message. Each tracker appends its buffered
    /// last value, so an element must be finalized only once, or that value is appended again.
    /// </summary>
    private static ElementPrincipalStress GetElementPrincipalStress(
        int internalElementId,
        double myFirstTimeStep,
        double myLastTimeStep,
        Dictionary<int, Dictionary<int, PeaksAndValleys>> peakAndValleysForElement)
    {
        var elementPrincipalStress = new ElementPrincipalStress
        {
            ElementPrincipalStresses = new SortedDictionary<int, Dictionary<int, List<double>>>(),
            InternalElementId = internalElementId,
            TimeStepInformation = TimeStepInformationFactory.Create(myFirstTimeStep, myLastTimeStep)
        };

        foreach (var (resultPointId, peakAndValleysAtResultPoint) in peakAndValleysForElement)
        {
            if (!elementPrincipalStress.ElementPrincipalStresses.TryGetValue(resultPointId, out Dictionary<int, List<double>>? peakAndValleyForLoadCombination))
            {
                peakAndValleyForLoadCombination = new Dictionary<int, List<double>>();
                elementPrincipalStress.ElementPrincipalStresses.Add(resultPointId, peakAndValleyForLoadCombination);
            }

            // Indices are renumbered from 0 in the tracker dictionary's enumeration order.
            int loadCombinationId = 0;
            foreach (var (_, peakAndValley) in peakAndValleysAtResultPoint)
            {
                if (!peakAndValleyForLoadCombination.TryGetValue(loadCombinationId, out List<double>? peaksAndValleys))
                {
                    peaksAndValleys = new List<double>();
                    peakAndValleyForLoadCombination.Add(loadCombinationId, peaksAndValleys);
                }

                // AddRange copies the values, so the message does not share the tracker's list.
                peaksAndValleys.AddRange(peakAndValley.AddLastPointAndGetPeaksAndValleys());
                loadCombinationId++;
            }
        }

        return elementPrincipalStress;
    }

    /// <summary>
    /// Ends the time-series path: reports how many elements were reconstructed and closes the CSV
    /// traces.
    /// </summary>
    void IModelTimeSeriesCompletion.CompleteTimeSeries(int numberOfCompletedElements)
    {
        Pipeline.Push(new ReconstructedTimeSeriesCompletedMessage
        {
            NumberOfElementsReconstructed = numberOfCompletedElements
        });

        DisposeCsvWriters();
    }

    /// <summary>
    /// Computes principal stresses at the check point's result points for one element and one time
    /// step, and requires CompleteModel to have run, since the check-point lookup throws otherwise.
    /// Stresses from the node displacements are packed into an array with the result case's Ires,
    /// wrapped as a finite element result and paired with the time step. The check point then
    /// reduces this one-step history to a result per result point.
    /// </summary>
    private SortedDictionary<int, List<HotSpotPrincipalStressResult>> ComputeStressAtResultPoints(
        IFiniteElementResultCase stressTimeStep,
        int elementId,
        List<INodeDisplacement> elementNodeDisplacements)
    {
        IFatigueCheckPointElement fatigueCheckPointElement = fatigueCheckPoints[elementId];
        List<Point> resultPoints = fatigueCheckPointElement.ResultPoints;
        IElementStressResultSpecification resultSpecification = fatigueCheckPointElement.FiniteElementResultSpecification();

        stressComputersOnInternalElementId.TryGetValue(elementId, out var stressComputer);
        // The null-forgiving operator relies on the stress computer having been registered
        // together with the element.
        var stressAndForceAtResultPoints = stressComputer!.ResultPointStresses(resultPoints, elementNodeDisplacements);
        Rvstress.CreateRvstressArray(stressTimeStep.Ires, resultSpecification, stressAndForceAtResultPoints,
            out double[] stresses);
        IFiniteElementResult finiteElementResult =
            FiniteElementResultFactory.Create(stressTimeStep.IsComplexResultCase, stresses, resultSpecification);
        var timeStepAndFiniteElementResult = TimeStepAndFiniteElementResultFactory.Create(stressTimeStep, finiteElementResult);

        SortedDictionary<int, List<HotSpotPrincipalStressResult>> principalStressResult = fatigueCheckPointElement.ComputeTheStressHistories(new List<ITimeStepAndFiniteElementResult> { timeStepAndFiniteElementResult });

        // Optional CSV trace.
        if (csvWritersOnElement.TryGetValue(elementId, out var elementStressCsvWriter))
            ScreeningCsvWriter.WriteRowOfStressesToCsv(principalStressResult, timeStepAndFiniteElementResult.Result.Results, timeStepAndFiniteElementResult.TimeStep.TimeInstant, elementStressCsvWriter);

        // Optional observer hook.
        if (PrincipalStressHistoryObserver.IsRecording
            && checkPointIdLookup is not null
            && checkPointIdLookup.TryGetCheckPointIds(elementId, out var resultPointIds))
        {
            // Notified once per check point id of the element, each time with the full result of
            // this step.
            foreach (int idOfResultPoint in resultPointIds)
            {
                PrincipalStressHistoryObserver.OnPrincipalStressComputed(
                    elementId, idOfResultPoint, stressTimeStep.TimeInstant, principalStressResult);
            }
        }

        return principalStressResult;
    }

    /// <summary>
    /// Checks the time against the window with a tolerance relative to each bound, e.g. start 100
    /// and end 200 accept times from 100 − 1e-9 to 200 + 2e-9. A bound of zero gets no tolerance,
    /// and a negative bound narrows the window rather than widening it.
    /// </summary>
    private bool IsInInterval(double time, double timeStart, double timeEnd)
    {
        var relativeTolerance = 1E-11;
        if ((time < timeStart - timeStart*relativeTolerance) || (time > timeEnd + timeEnd*relativeTolerance))
            return false;

        return true;
    }

    /// <summary>
    /// Disposes every writer but leaves it in the dictionary.
    /// </summary>
    private void DisposeCsvWriters()
    {
        foreach (var (_, csvWriter) in csvWritersOnElement)
            csvWriter.Dispose();
    }
}
