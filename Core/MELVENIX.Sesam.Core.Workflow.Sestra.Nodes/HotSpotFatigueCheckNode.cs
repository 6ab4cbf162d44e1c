/*
 * Computes fatigue damage at a hot spot check point from a displacement time history. The node's
 * registered function takes each HotSpotCheck. When results are to be published, it lazily turns
 * the connected elements' displacement histories into result-point stresses and hot spot result
 * data, one time step at a time. It gathers these as time-step results and has the check point
 * compute stress histories from them. Those histories, the S-N curve library, the run naming and
 * the angle increment go into a context object for a strategy, which rainflow-counts the histories
 * and computes damage. Time step information and weld normal lines are written back onto the check
 * and its model along the way.
 */
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.Utilities;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.FiniteElement.Model;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using System.Globalization;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// Network node whose single function maps a HotSpotCheck to a FatigueCheckPointResult;
    /// Strategy must be assigned before any check with PublishResults set reaches it, because
    /// ComputeHotspotFatigue calls it without a null check.
    /// </summary>
    public class HotSpotFatigueCheckNode : AnalysisNetworkNode
    {
        /// <summary>
        /// Copied unchanged into the context handed to the strategy; defaults to 3.0 when not set.
        /// </summary>
        public double AngleIncrement { get; set; } = 3.0;


        /// <summary>
        /// Default constructor
        /// </summary>
        public HotSpotFatigueCheckNode(IElementSets elementSets = null)
            : base(false)
        {
            // Optional; a node built without arguments keeps a null ElementSets.
            ElementSets = elementSets;
            // Registers ComputeHotspotFatigue as the node's function, so the network calls it once
            // for each HotSpotCheck input.
            DefineFunction<HotSpotCheck, FatigueCheckPointResult>(
                ComputeHotspotFatigue);
        }

        public IUnitAdapter UnitAdapter { get; set; }

        /// <summary>
        /// Handed to the strategy through the context, where it feeds the thickness correction of
        /// the run data.
        /// </summary>
        public ISnCurveLibrary SnCurveLibrary { get; set; }

        public IElementSets ElementSets { get; set; }

        /// <summary>
        /// Gets or sets the name of Rerun Set that will be applied for a given node.
        /// </summary>
        public string RunName { get; set; }

        /// <summary>
        /// Gets or sets the description of run.
        /// </summary>
        public string RunDescription { get; set; }

        public RunCalculationType RunCalculationType { get; set; }

        /// <summary>
        /// Decides how the collected stress histories become damage; the multiaxial and plate
        /// strategies below differ only in the run calculation type they report and in their error
        /// message.
        /// </summary>
        internal IHotspotFatigueStrategy Strategy { get; set; }

        /// <summary>
        /// Either runs the full stress history and damage computation, or returns a result that
        /// carries identification fields only.
        /// </summary>
        public FatigueCheckPointResult ComputeHotspotFatigue(HotSpotCheck hotspot)
        {
            // Checks not meant for publishing skip all stress work, so no time-history length
            // check or displacement reading happens for them.
            if (hotspot.PublishResults)
            {
                // Throws when fewer than two time steps fall inside the check's interval, and sets
                // hotspot.TimeStepInformation as a side effect that the strategy reads.
                var hotspotResults = GetHotspotResults(hotspot);
                var context = new HotspotFatigueContext
                {
                    HotspotResults = hotspotResults,
                    SnCurveLibrary = SnCurveLibrary,
                    RunName = RunName,
                    RunDescription = RunDescription,
                    AngleIncrement = AngleIncrement
                };
                // The context gives the strategy everything from this node that it needs, so the
                // strategy never refers back to the node.
                return Strategy.ComputeFatigue(hotspot, context);
            }
            // PublishResults is false here, so callers can tell this stub from a computed result.
            return new FatigueCheckPointResult
            {
                PublishResults = false,
                RunName = RunName,
                CheckPointId = hotspot.CheckPointId,
                CheckPointName = hotspot.HotSpotModel.Name
            };
        }

        /// <summary>
        /// Converts only when the unit is radian, e.g. π/2 gives 180·(π/2)/π = 90; any other unit
        /// returns the stored angle unchanged.
        /// </summary>
        internal static double AngleInDegrees(AngularToleranceJson angle) =>
            angle.Unit == CoreDefinitions.SesamFatigueAngleUnit.SesamCAngleUnitRadian ?
                        180.0 * angle.Angle / Math.PI : angle.Angle;

        /// <summary>
        /// Pairs each hot spot result, in list order, with the transformation at the same position
        /// in the result's Rdpoints (0, 1, 2, …), so result order must match Rdpoints order; the
        /// element's weld normal line is projected into each point's tangent plane and stored under
        /// the ResultPointId, and a repeated id makes Add throw.
        /// </summary>
        private static SortedDictionary<int, double[]> CollectTheTransformedWeldNormalLines(List<HotSpotResult> result,
            IFiniteElementResult timeStepResult, IFatigueCheckPointElement fatigueCheckPointElement)
        {
            var transformedWeldNormalLinesByExternalIdentifiers = new SortedDictionary<int, double[]>();
            // Advances once per result, independent of the ResultPointId values.
            int rdv = 0;
            foreach (var r in result)
            {
                int resultPointId = r.ResultPointId;
                var iTransform = timeStepResult.Rdpoints.GetTransformation(rdv++);
                double[] transformedWeldNormalLine = new double[3];
                fatigueCheckPointElement.WeldNormalLine.TransformToTangentPlane(iTransform, transformedWeldNormalLine);
                transformedWeldNormalLinesByExternalIdentifiers.Add(resultPointId, transformedWeldNormalLine);
            }
            return transformedWeldNormalLinesByExternalIdentifiers;
        }

        /// <summary>
        /// Builds the completed time series, rejects histories that are too short, stores the time
        /// step information on the check and then lets the check point turn the per-step results
        /// into stress histories.
        /// </summary>
        private SortedDictionary<int, List<HotSpotFinalResult>> GetHotspotResults(HotSpotCheck hotspot)
        {
            var (timeStepInfo, resultCases) = CompleteTimeSeries(hotspot);
            // Two instants are the minimum because the time step is the difference of the first
            // two; the message lists the check point id, start node set and patch elements so the
            // failing hot spot can be located.
            if (resultCases.Count < 2)
            {
                var startNodeSet = hotspot.CheckPoint.FatigueCheckPointHotSpotAnalysisSpecification.StartNodeSetExternal;
                var hotSpotPatchElements = hotspot.CheckPoint.FatigueCheckPointHotSpotAnalysisSpecification.HotSpotPatchElementsExternal;
                throw new ApplicationException(
                    "HotSpotFatigueCheckNode.GetHotspotResults -- Unable to perform hotspot check on hotspot. Time history is too short. Only " + resultCases.Count.ToString(CultureInfo.InvariantCulture) + " time steps provided. " +
                    "CheckPointId = " + hotspot.CheckPointId.ToString(CultureInfo.InvariantCulture) + ", " +
                    "StartNodeSet = " + string.Join(",", startNodeSet.Select(x => x.ToString(CultureInfo.InvariantCulture))) + ", " +
                    "HotSpotPatchElements = " + string.Join(",", hotSpotPatchElements.Select(x => x.ToString(CultureInfo.InvariantCulture))));
            }
            // Must be set before the strategy runs, since the strategy takes the run duration from
            // it.
            hotspot.TimeStepInformation = timeStepInfo;
            var hotspotResults = hotspot.CheckPoint.ComputeTheStressHistories(resultCases);
            return hotspotResults;
        }

        /// <summary>
        /// Complete a time series of hotspot stresses for a given result point within a given interval of time. 
        /// Completion means that if stress is needed at certain time instants, and those are not present in the
        /// history, stress is computed by interpolation.
        /// </summary>
        /// <param name="hotspotCheck">HotSpot check containing a fatigue assessment point model and the applicable time interval.</param>
        /// <returns>Time step information and a list of result cases</returns>
        private (ITimeStepInformation, List<ITimeStepAndResult>) CompleteTimeSeries(HotSpotCheck hotspotCheck)
        {
            // Enumerating the lazy iterator below is what actually reads displacements and
            // computes stresses, one result case per loop pass.
            var result = new List<ITimeStepAndResult>();
            int rc = 0;
            // Only the first two instants are kept, because they alone define the step; with fewer
            // cases the unset entries stay 0.0.
            var timeInstances = new double[2]; // first and second time instant
            // Stays NaN if no result case is produced; the caller then rejects the series as too
            // short.
            var lastInstance = double.NaN;
            foreach (var (resultCase, hotspotResult) in GetHotspotResultsByElements(hotspotCheck))
            {
                if (rc < 2)
                {
                    timeInstances[rc] = resultCase.TimeInstant;
                }

                // Counts every case, so only the first two writes land in timeInstances.
                rc++;
                lastInstance = resultCase.TimeInstant;

                result.Add(TimeStepAndResultFactory.Create(resultCase, hotspotResult));
            }
            // compute the time step
            var timeStep = timeInstances[1] - timeInstances[0];
            // The weld normal lines are collected on the model during enumeration, so copying them
            // to the check point must come after the loop has finished.
            var checkPoint = hotspotCheck.HotSpotModel.FatigueCheckPoint;
            // For instants 10.0, 10.5, …, 20.0 this gives first 10.0, last 20.0 and step 10.5 −
            // 10.0 = 0.5.
            ITimeStepInformation timeStepInformation = TimeStepInformationFactory.Create(timeInstances[0], lastInstance, timeStep);
            // assign the transformed weld normal lines
            checkPoint.TransformedWeldNormalLines = hotspotCheck.HotSpotModel.WeldNormalLines;
            return (timeStepInformation, result);
        }

        /// <summary>
        /// Used for bar and pipe patches: gives stresses at the midpoint of the element line the
        /// check point sits on, or at the element's own result points for triangle lines.
        /// </summary>
        private List<IElementStressAndForce> ComputeMidPointStresses(int externalElementIdentifier,
            IFatigueCheckPointElement fatigueCheckPointElement,
            ISesamCoreElementStressComputer stressComputer,
            List<INodeDisplacement> nodeResults)
        {
            // Compute hot spot results
            var checkPointSide = fatigueCheckPointElement.ElementSide;
            // Only non-left sides are accepted here; a left side stops the whole check with the
            // external element id in the message.
            if (checkPointSide == CoreDefinitions.ElementSide.ElementLeftSide)
            {
                throw new ApplicationException("HotSpotFatigueCheckNode.ComputeMidPointStresses -- Illegal side in this context: " + checkPointSide.ToString() + ", for element " + externalElementIdentifier.ToString(CultureInfo.InvariantCulture));
            }

            var checkPointLine = fatigueCheckPointElement.ElementLine;
            // Any of the three triangle lines uses the result points already stored on the check
            // point element instead of midpoint points derived from the line.
            if ((checkPointLine == CoreDefinitions.ElementLine.ELEMENT_TRIANGLE_LINE_1 ||
                 checkPointLine == CoreDefinitions.ElementLine.ELEMENT_TRIANGLE_LINE_2 |
                 checkPointLine == CoreDefinitions.ElementLine.ELEMENT_TRIANGLE_LINE_3))
            {
                var pts = fatigueCheckPointElement.ResultPoints;
                return stressComputer.ResultPointStresses(pts, nodeResults);
            }

            // Left-side lines are rejected just like left sides above.
            if (checkPointLine == CoreDefinitions.ElementLine.ElementLineLeftSide)
            {
                throw new ApplicationException("HotSpotFatigueCheckNode.ComputeMidPointStresses -- Illegal line in this context: " + checkPointLine.ToString() + ", for element " + externalElementIdentifier.ToString(CultureInfo.InvariantCulture));
            }

            // Asks Rdielcor for the midpoint result points of the element's line and side, using
            // the half point that matches the computer's element type, then computes stresses
            // there with the same midpoint option.
            var points = Rdielcor.GetResultPoints(
                Rdielcor.GetResultHalfPointFromLine(stressComputer.ElementType, checkPointLine),
                checkPointLine,
                checkPointSide,
                CoreDefinitions.ElementLineStressOption.ELEMENT_LINE_STRESS_OPTION_MIDPOINT);
            return stressComputer.ResultPointStresses(points, checkPointLine, checkPointSide, nodeResults,
                CoreDefinitions.ElementLineStressOption.ELEMENT_LINE_STRESS_OPTION_MIDPOINT);
        }

        /// <summary>
        /// Get results from the element stress computers and build a result case for each time step
        /// </summary>
        private IEnumerable<(IFiniteElementResultCase resultCase, SortedDictionary<int, List<HotSpotResult>> result)>
            GetHotspotResultsByElements(HotSpotCheck hotspotCheck)
        {
            // Iterator method: nothing runs until the caller enumerates, and each yielded pair
            // covers one result case.
            var checkPoint = hotspotCheck.CheckPoint;
            var displacementResultSource = hotspotCheck.CompletionMessage.DisplacementResultSource;
            var connectedElementsInternal = hotspotCheck.HotSpotModel.FatigueCheckPoint.ConnectedElements;
            //Fetch ids of the connected elements
            var timeSeriesInterval = hotspotCheck.TimeSeriesInterval;
            // A missing interval widens the request to every available time instant.
            var startTimeStep = timeSeriesInterval?.TimeStart ?? double.MinValue;
            var endTimeStep = timeSeriesInterval?.TimeEnd ?? double.MaxValue;
            // External ids are matched to internal connected elements by position, so both lists
            // must have the same order and at least as many external ids as there are elements.
            var connectedElementsExternalIdentifiers = checkPoint.FatigueCheckPointHotSpotAnalysisSpecification.HotSpotPatchElementsExternal;
            //All the result cases within the given time interval
            var resultCases = displacementResultSource.GetResultCases(startTimeStep, endTimeStep).ToList();

            // Holds each connected element's full displacement history, read once so that every
            // time step indexes into memory.
            var hotspotDisplacementResultCases = new Dictionary<int, List<(Rdresref resultHeader, List<INodeDisplacement> result)>>();
            foreach (var iel in connectedElementsInternal)
            {
                var nodeDisplacementResult =
                    displacementResultSource.GetElementDisplacementHistory(iel, startTimeStep, endTimeStep).ToList();
                // Add throws if a connected element appears twice.
                hotspotDisplacementResultCases.Add(iel, nodeDisplacementResult);
            }
            // First throws when there are no connected elements; every element's history must have
            // at least as many entries as resultCases, because each is indexed by irc.
            var firstElementHistory = hotspotDisplacementResultCases.First().Value;

            for (int irc = 0; irc < resultCases.Count; irc++)
            {
                var hotspotResults = new SortedDictionary<int, List<HotSpotResult>>();
                // The first element's header at step irc defines the result case shared by all
                // elements of that step.
                var resultCase = FiniteElementResultCaseFactory.Create(firstElementHistory[irc].resultHeader);

                // Advances for every connected element, including skipped ones, so the external
                // ids stay aligned.
                int pos = 0;
                foreach (var iel in connectedElementsInternal)
                {
                    var externalElementIdentifier = connectedElementsExternalIdentifiers[pos++];
                    // Elements missing from either dictionary are skipped and simply absent from
                    // that step's results.
                    if (checkPoint.FatigueCheckPointElements.TryGetValue(iel, out var fatigueCheckPointElement) &&
                        hotspotCheck.HotSpotModel.ElementStressComputers.TryGetValue(iel, out var stressComputer))
                    {
                        var nodeResults = hotspotDisplacementResultCases[iel][irc].result;
                        List<IElementStressAndForce> resultPointStresses;
                        var hotspotPatchType = checkPoint.FatigueCheckPointHotSpotAnalysisSpecification.FatigueCheckPointHotSpotOptions.FatigueCheckPointHotSpotGeometryOptions.
                            SesamFatigueHotSpotPatchType;
                        // Bar and pipe patches use line midpoint stresses; all other patch types
                        // use the element's stored result points.
                        if (hotspotPatchType == CoreDefinitions.SesamFatigueHotSpotPatchType.Bar || hotspotPatchType == CoreDefinitions.SesamFatigueHotSpotPatchType.Pipe)
                        {
                            resultPointStresses = ComputeMidPointStresses(externalElementIdentifier, fatigueCheckPointElement, stressComputer,
                                nodeResults);
                        }
                        else
                        {
                            var points = fatigueCheckPointElement.ResultPoints;
                            resultPointStresses = stressComputer.ResultPointStresses(points,
                                nodeResults);
                        }

                        // The stresses are packed into an array laid out by the element's result
                        // specification, wrapped as a finite element result and turned into hot
                        // spot data for this result case.
                        var rstx = fatigueCheckPointElement.FiniteElementResultSpecification();
                        Rvstress.CreateRvstressArray(resultCase.Ires, rstx, resultPointStresses, out double[] result);
                        var rvstress = FiniteElementResultFactory.Create(resultCase.IsComplexResultCase, result, rstx);
                        var hotspotResult = fatigueCheckPointElement.GetResultDataForHotSpot(resultCase, rvstress);

                        // The tangent-plane weld normal lines are built only while the check point
                        // has none assigned, and at most once per element because of the key
                        // check.
                        if (checkPoint.IsTransformedWeldNormalLinesNotAssigned)
                        {
                            // populate the weld normal lines transformed to the tangent plane and use Rdielcor as a source
                            var weldNormalLines = TransformedWeldNormalLineFactory.Create(CollectTheTransformedWeldNormalLines(hotspotResult, rvstress, fatigueCheckPointElement));
                            if (!hotspotCheck.HotSpotModel.WeldNormalLines.ContainsKey(iel))
                            {
                                hotspotCheck.HotSpotModel.WeldNormalLines[iel] = weldNormalLines;
                            }
                        }
                        // Keyed by internal element id; the sorted dictionary keeps a fixed
                        // element order across time steps.
                        hotspotResults[iel] = hotspotResult;
                    }
                }

                // Yields after all elements of the step are processed, so each pair holds every
                // available element for one time instant.
                yield return (resultCase, hotspotResults);
            }
        }
    }
    /// <summary>
    /// Carries node settings and computed stress histories to a strategy; holds no logic.
    /// </summary>
    internal sealed class HotspotFatigueContext
    {       
        public SortedDictionary<int, List<HotSpotFinalResult>> HotspotResults { get; set; }
        public ISnCurveLibrary SnCurveLibrary { get; set; }
        public string RunName { get; set; }
        public string RunDescription { get; set; }        
        public double AngleIncrement { get; set; }
    }
    /// <summary>
    /// Computes hotspot fatigue for the FatigueApp hotspot model../
    /// </summary>
    internal sealed class HotspotMultiaxialFatigueStrategy : IHotspotFatigueStrategy
    {
        /// <summary>
        /// Factory that receives the number of corners and returns a fresh accumulator per
        /// computation.
        /// </summary>
        private readonly Func<int, IRainflowCycleCountAccumulator> createAccumulator;
        private readonly Func<string, string, IFatigueRunData> createFatigueRunData;
        private readonly Func<int, List<(int elemId, double[] res)>, IEnumerable<DamageResult>> mapDamageResults;

        /// <summary>
        /// Production wiring: maximum shear stress effective stress, flip-flop range pairing and
        /// the Max multi-direction equivalent stress for the accumulator, with run data created in
        /// the reference core context.
        /// </summary>
        public HotspotMultiaxialFatigueStrategy()
            : this(createAccumulator: (int numberOfResultPoints) => RainflowCycleCountAccumulatorFactory.Create(numberOfResultPoints,
                    CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethod.MaximumShearStress,
                    AssociatedStressRangeMethod.FlipFlop, CoreDefinitions.SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.Max),
                   createFatigueRunData: (institution, name) => FatigueRunDataFactory.Create(institution, name, CoreDefinitions.SesamCoreContext.ReferenceSesamCore),
                   mapDamageResults: DamageResultMapper.GetDamageResults)
        {
        }
        /// <summary>
        /// Lets callers inject the three factories; each null argument throws at construction.
        /// </summary>
        internal HotspotMultiaxialFatigueStrategy(
            Func<int, IRainflowCycleCountAccumulator> createAccumulator,
            Func<string, string, IFatigueRunData> createFatigueRunData,
            Func<int, List<(int elemId, double[] res)>, IEnumerable<DamageResult>> mapDamageResults)
        {
            this.createAccumulator = (createAccumulator ?? throw new ArgumentNullException(nameof(createAccumulator)));
            this.createFatigueRunData = (createFatigueRunData ?? throw new ArgumentNullException(nameof(createFatigueRunData)));
            this.mapDamageResults = (mapDamageResults ?? throw new ArgumentNullException(nameof(mapDamageResults)));
        }

        /// <inheritdoc />
        public FatigueCheckPointResult ComputeFatigue(HotSpotCheck hotspot, HotspotFatigueContext context)
        {
            var fatigueCheckPoint = hotspot.CheckPoint;

            var evaluations = new List<FatigueCheckPointResult.EvaluationResult>();
            var snCurve = hotspot.HotSpotModel?.SingleSnCurve;
            // The curve must come from the hotspot model, since no other source is consulted.
            if (snCurve == null)
                throw new ArgumentException("No SingleSnCurve set in Hotspot JSON for HOTSPOT-MULTIAXIAL.");
            // A Linear hot spot type uses one corner and every other type uses two; the count
            // sizes the accumulator.
            var numCorners = fatigueCheckPoint.FatigueCheckPointSpecification.Type == CoreDefinitions.SesamFatigueHotSpotType.Linear ? 1 : 2;
            var accumulator = createAccumulator(numCorners);
            // Accumulate must precede Complete, which closes the counting with the check's
            // residual strategy.
            accumulator.Accumulate(context.HotspotResults);
            accumulator.Complete(hotspot.ResidualStrategy);

            var fatigueRunData = createFatigueRunData(snCurve.Institution, snCurve.Name);
            // Adjusts the run data for the check point's thickness using curves from the library
            // in the context.
            fatigueRunData.AddThicknessCorrection(hotspot.CheckPoint.Thickness, context.SnCurveLibrary);
            // Damage uses the same effective stress method as the accumulator and the time step
            // information set by the node.
            var damageResult = fatigueCheckPoint.ComputeDamage(fatigueRunData, accumulator, hotspot.TimeStepInformation, CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethod.MaximumShearStress);

            evaluations.Add(new FatigueCheckPointResult.EvaluationResult
            {
                SnCurveInstitution = snCurve.Institution,
                SnCurveName = snCurve.Name,
                DamageResults = mapDamageResults(hotspot.CheckPointId, damageResult).ToArray(),

            });
            // Span of the analysed history, e.g. first 10.0 and last 20.0 give 10.0.
            double duration = hotspot.TimeStepInformation.LastTimeStep - hotspot.TimeStepInformation.FirstTimeStep;

            // Reports the run as a multiaxial hot spot calculation with a single evaluation.
            return FatigueCheckPointResultBuilder.Build(
                RunCalculationType.HotspotMultiaxial,
                hotspot,
                context,
                evaluations.ToArray(),
                duration);
        }
    }
    /// <summary>
    /// Computes hotspot fatigue for the FatigueApp hotspot model../
    /// </summary>
    internal sealed class HotspotPlateFatigueStrategy : IHotspotFatigueStrategy
    {
        /// <summary>
        /// Same factory roles as in the multiaxial strategy.
        /// </summary>
        private readonly Func<int, IRainflowCycleCountAccumulator> createAccumulator;
        private readonly Func<string, string, IFatigueRunData> createFatigueRunData;
        private readonly Func<int, List<(int elemId, double[] res)>, IEnumerable<DamageResult>> mapDamageResults;

        /// <summary>
        /// Same default wiring as the multiaxial strategy.
        /// </summary>
        public HotspotPlateFatigueStrategy()
            : this(createAccumulator: (int numberOfResultPoints) => RainflowCycleCountAccumulatorFactory.Create(numberOfResultPoints,
                    CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethod.MaximumShearStress,
                    AssociatedStressRangeMethod.FlipFlop, CoreDefinitions.SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.Max),
                   createFatigueRunData: (institution, name) => FatigueRunDataFactory.Create(institution, name, CoreDefinitions.SesamCoreContext.ReferenceSesamCore),
                   mapDamageResults: DamageResultMapper.GetDamageResults)
        {
        }
        /// <summary>
        /// Each null argument throws at construction.
        /// </summary>
        internal HotspotPlateFatigueStrategy(
            Func<int, IRainflowCycleCountAccumulator> createAccumulator,
            Func<string, string, IFatigueRunData> createFatigueRunData,
            Func<int, List<(int elemId, double[] res)>, IEnumerable<DamageResult>> mapDamageResults)
        {
            this.createAccumulator = (createAccumulator ?? throw new ArgumentNullException(nameof(createAccumulator)));
            this.createFatigueRunData = (createFatigueRunData ?? throw new ArgumentNullException(nameof(createFatigueRunData)));
            this.mapDamageResults = (mapDamageResults ?? throw new ArgumentNullException(nameof(mapDamageResults)));
        }

        /// <inheritdoc />
        public FatigueCheckPointResult ComputeFatigue(HotSpotCheck hotspot, HotspotFatigueContext context)
        {
            var fatigueCheckPoint = hotspot.CheckPoint;

            var evaluations = new List<FatigueCheckPointResult.EvaluationResult>();
            var snCurve = hotspot.HotSpotModel?.SingleSnCurve;
            if (snCurve == null)
                throw new ArgumentException("No SingleSnCurve set in Hotspot JSON");
            // Linear gives one corner, any other type two.
            var numCorners = fatigueCheckPoint.FatigueCheckPointSpecification.Type == CoreDefinitions.SesamFatigueHotSpotType.Linear ? 1 : 2;
            var accumulator = createAccumulator(numCorners);
            // Accumulate before Complete, as in the multiaxial strategy.
            accumulator.Accumulate(context.HotspotResults);
            accumulator.Complete(hotspot.ResidualStrategy);

            var fatigueRunData = createFatigueRunData(snCurve.Institution, snCurve.Name);
            fatigueRunData.AddThicknessCorrection(hotspot.CheckPoint.Thickness, context.SnCurveLibrary);
            var damageResult = fatigueCheckPoint.ComputeDamage(fatigueRunData, accumulator, hotspot.TimeStepInformation, CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethod.MaximumShearStress);

            evaluations.Add(new FatigueCheckPointResult.EvaluationResult
            {
                SnCurveInstitution = snCurve.Institution,
                SnCurveName = snCurve.Name,
                DamageResults = mapDamageResults(hotspot.CheckPointId, damageResult).ToArray(),

            });
            // Span of the analysed history, last minus first time step.
            double duration = hotspot.TimeStepInformation.LastTimeStep - hotspot.TimeStepInformation.FirstTimeStep;

            // Reported as a plate hot spot fatigue check with a single evaluation.
            return FatigueCheckPointResultBuilder.Build(
                RunCalculationType.HotspotFatigueCheckPlate,
                hotspot,
                context,
                evaluations.ToArray(),
                duration);
        }
    }
}
