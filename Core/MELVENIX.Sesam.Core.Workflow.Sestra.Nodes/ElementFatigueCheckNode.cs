/*
 * Runs fatigue checks for check points on one finite element and publishes one
 * FatigueCheckPointResult per check point. It accepts two kinds of message. ElementChecks carries
 * displacements, from which a stress history is built once per element and shared by all its check
 * points. ElementPrincipalStressChecks carries principal-stress peaks and valleys that are already
 * computed. Both paths build each check point element, then run rainflow counting and damage
 * accumulation against the S-N curve assigned to the element. A check point that cannot be checked
 * is still published, with PublishResults false. Optional observers and a CSV file can capture the
 * stress states and stress ranges along the way.
 */
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
using System;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text.Json;
using System.Diagnostics;
using System.IO;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using System.Globalization;
using MELVENIX.Sesam.SifApi.CapacityModel;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Sif.FiniteElement.Model;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives;
using MELVENIX.Sesam.Core.Sestra;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// Used to check fatigue check points located on shells. 
    /// </summary>
    public class ElementFatigueCheckNode : AnalysisNetworkNode
    {
        /// <summary>
        /// Per-element lookups filled from the assignment properties below, and searched by
        /// internal element id during each check.
        /// </summary>
        private readonly ElementMapper<SnCurveReference> elementMapperSnCurve;
        private readonly ElementMapper<StressTypeKFactorsSpecification> elementMapperStressTypeKFactors;
        private readonly SesamCoreContext sesamCoreContext;

        /// <summary>
        /// The <see cref="IPrincipalStressHistoryObserver"/> notified (via OnPrincipalStressComputed) after
        /// each element + load-case stress state resolution. 
        /// Defaults to a no-op implementation; replace to capture stress state resolution data.
        /// </summary>
        public IPrincipalStressHistoryObserver PrincipalStressHistoryObserver { get; set; } = new NullPrincipalStressHistoryObserver();

        /// <summary>
        /// The <see cref="IStressRangeObserver"/> notified (via OnStressRangesComputed) after
        /// each element + load-case rainflow cycle counting. 
        /// Defaults to a no-op implementation; replace to capture stress range data.
        /// </summary>
        public IStressRangeObserver StressRangeObserver { get; set; } = new NullStressRangeObserver();

        /// <summary>
        /// Both mappers are built from the element sets given here. Assignments made later
        /// translate external ids through the ElementSets property as it stands at that moment.
        /// </summary>
        public ElementFatigueCheckNode(SesamCoreContext sesamCoreContext, IElementSets? elementSets = null) : base(false)
        {
            this.sesamCoreContext = sesamCoreContext;
            ElementSets = elementSets;
            elementMapperSnCurve = new ElementMapper<SnCurveReference>(elementSets);
            elementMapperStressTypeKFactors = new ElementMapper<StressTypeKFactorsSpecification>(elementSets);

            // Registers one handler for each incoming message type, and declares the result type
            // this node publishes.
            DefineAction<ElementChecks>(ProcessElementChecks);
            DefineOutput<FatigueCheckPointResult>();
            DefineAction<ElementPrincipalStressChecks>(ProcessElementPrincipalStressChecks);

        }

        public IElementSets? ElementSets { get; set; }
        public string? RunName { get; set; }
        public string? RunDescription { get; set; }
        public IUnitAdapter? UnitAdapter { get; set; }
        public ISnCurveLibrary? SnCurveLibrary { get; set; }

        private List<Assignment<SnCurveReference>>? snCurveAssignments;
        /// <summary>
        /// The setter takes a copy of the sequence and pushes it into the S-N curve mapper at once,
        /// so ElementSets must be set beforehand for external ids to be translated. Reading the
        /// property before any assignment returns a fresh empty list.
        /// </summary>
        public IEnumerable<Assignment<SnCurveReference>> SnCurveAssignments
        {
            get => snCurveAssignments ?? new List<Assignment<SnCurveReference>>();
            set
            {
                snCurveAssignments = value.ToList();
                AssignSnCurves(snCurveAssignments);
            }
        }

        private List<Assignment<StressTypeKFactorsSpecification>>? stressTypeKFactorsAssignments;
        /// <summary>
        /// Works like SnCurveAssignments, but feeds the stress-type K-factor mapper.
        /// </summary>
        public IEnumerable<Assignment<StressTypeKFactorsSpecification>> StressTypeKFactorsAssignments
        {
            get => stressTypeKFactorsAssignments ?? new List<Assignment<StressTypeKFactorsSpecification>>();
            set
            {
                stressTypeKFactorsAssignments = value.ToList();
                AssignStressTypeKFactors(stressTypeKFactorsAssignments);
            }
        }

        public string? WorkingDirectory { get; set; }

        public FatigueCheckPointSpecificationSestra? FatigueCheckPointSpecification { get; set; }

        public ElementMapper<StressTypeKFactorsSpecification> ElementMapperStressTypeKFactors => elementMapperStressTypeKFactors;

        /// <summary>
        /// Ids are translated with the current ElementSets mapping. When ElementSets is null, a
        /// null mapping is passed to the mapper.
        /// </summary>
        public void AssignSnCurves(IEnumerable<Assignment<SnCurveReference>> assignments)
        {
            elementMapperSnCurve.AssignObjects(assignments, ElementSets?.ExternalToInternalElementIds);
        }

        public void AssignStressTypeKFactors(IEnumerable<Assignment<StressTypeKFactorsSpecification>> assignments)
        {
            elementMapperStressTypeKFactors.AssignObjects(assignments, ElementSets?.ExternalToInternalElementIds);
        }

        /// <summary>
        /// Handles messages whose principal-stress peaks and valleys were computed before they
        /// arrived. No stress history is rebuilt here. Each check point is built and then evaluated
        /// on its own, so one failure does not stop the rest.
        /// </summary>
        private void ProcessElementPrincipalStressChecks(ElementPrincipalStressChecks checks)
        {
            // A missing stress computer or missing element properties means every check point has
            // already been published unchecked, so there is nothing left to do.
            if (TryHandleUninitializedElement(checks.ElementProperties, checks.StressComputer, checks.Checks))
            { 
                return; 
            }

            var externalElementId = checks.ElementProperties!.ExternalElementId;

            Logger.LogInfo($"Beginning element checks for element {externalElementId}.", true);
            Stopwatch stopWatch = Stopwatch.StartNew();

            foreach (var elementCheck in checks.Checks)
            {
                try
                {
                    // Builds the check point's element from the stress computer and the node-wide
                    // specification. The damage computation further down depends on it.
                    elementCheck.CreateFatigueCheckPointElement(checks.StressComputer!, FatigueCheckPointSpecification);
                }
                catch (SesamCoreDegeneratedDataException ex)
                {
                    Log($"**WARNING**: The element checkpoint {elementCheck.CheckPointId} on element {externalElementId} could not be checked.");
                    Log(ex.Message, true);
                    PublishUncheckedResult(elementCheck);
                    continue;
                }
                catch (Exception ex)
                {
                    Log($"**WARNING**: The element checkpoint {elementCheck.CheckPointId} on element {externalElementId} could not be checked.");
                    Log(ex.ToString(), true);
                    PublishUncheckedResult(elementCheck);
                    continue;
                }
                // This runs only when creating the check point element succeeded above; a failed
                // check point is published unchecked, as for an uninitialized element, and the
                // remaining check points are still computed.
                var result = ComputeElementFatigue(elementCheck, checks.ElementProperties,
                    checks.ElementPrincipalStress!.ElementPrincipalStresses, checks.ElementPrincipalStress.TimeStepInformation);
                // Each result is published synchronously before the next check point starts, so
                // results leave in check-point order.
                PublishAsync(result).GetAwaiter().GetResult();
                
                Logger.LogInfo($"\tCheck point {elementCheck.CheckPointId} completed.", true);
            }

            stopWatch.Stop();
            Logger.LogInfo($"Element checks for element {externalElementId} completed in {stopWatch.Elapsed.TotalSeconds.ToString
                ("F2", CultureInfo.InvariantCulture)} sec.", true);
        }

        /// <summary>
        /// Handles displacement-based messages in three phases. First every check point element is
        /// built. Then one stress history is computed for the element and shared by all its check
        /// points. Finally each check point's damage is computed and published.
        /// </summary>
        private void ProcessElementChecks(ElementChecks checks)
        {
            // A missing stress computer or missing element properties causes every check point to
            // be published unchecked, and nothing else runs.
            if (TryHandleUninitializedElement(checks.ElementProperties, checks.StressComputer, checks.Checks)) { return; }

            var externalElementId = checks.ElementProperties!.ExternalElementId;
          
            Logger.LogInfo($"Beginning element checks for element {externalElementId}.", true);
            Stopwatch stopWatch = Stopwatch.StartNew();
            foreach (var elementCheck in checks.Checks)
            {
                try
                {
                    // A failure is logged here. Unlike the principal-stress path, the loop carries
                    // on, and the check point is still evaluated in the second loop below.
                    elementCheck.CreateFatigueCheckPointElement(checks.StressComputer!, FatigueCheckPointSpecification);
                }
                catch (SesamCoreDegeneratedDataException ex)
                {
                    Log($"**WARNING**: The element checkpoint {elementCheck.CheckPointId} on element {externalElementId} could not be checked.");
                    Log(ex.Message, true);
                }
                catch (Exception ex)
                {
                    Log($"**WARNING**: The element checkpoint {elementCheck.CheckPointId} on element {externalElementId} could not be checked.");
                    Log(ex.ToString(), true);
                }
            }
            // The result points and result specification come from the first check point only.
            // Checks must therefore be non-empty, and its first check point element must have been
            // built.
            var resultPoints = checks.Checks.First().FatigueCheckPoint!.ResultPoints;
            var resultSpecification = checks.Checks.First().FatigueCheckPoint!.FiniteElementResultSpecification();
           
            // One pass over the displacement history serves every check point on this element.
            var timeStepAndResults = ComputeStressHistory(checks, resultPoints, resultSpecification);

            foreach (var elementCheck in checks.Checks)
            {
                var result = ComputeElementFatigue(elementCheck, checks.ElementProperties!, timeStepAndResults);
                PublishAsync(result).GetAwaiter().GetResult();
                Logger.LogInfo($"\tCheck point {elementCheck.CheckPointId} completed.", true);
            }

            // && binds tighter than ||. Per-step output therefore runs when the observer is
            // recording, or when CSV writing is on and a working directory is set.
            if (PrincipalStressHistoryObserver.IsRecording || CsvWriterOptions.WriteToCsv && WorkingDirectory is not null)
            {
                ComputePerStepPrincipalStressesAndWrite(checks, timeStepAndResults);
            }

            stopWatch.Stop();
            Logger.LogInfo($"Element checks for element {externalElementId} completed in {stopWatch.Elapsed.TotalSeconds.ToString
                ("F2", CultureInfo.InvariantCulture)} sec.", true);
        }

        /// <summary>
        /// Turns the element's displacement history into a list of finite element results, one per
        /// result case inside the time window. Each step is built in four stages: stresses at the
        /// result points, then an Rvstress value array, then a finite element result, then that
        /// result paired with its time step.
        /// </summary>
        private List<ITimeStepAndFiniteElementResult> ComputeStressHistory(ElementChecks checks, List<MELVENIX.Sesam.SifApi.Core.Point> resultPoints,
            IElementStressResultSpecification resultSpecification)
        {
            var internalElementId = checks.ElementProperties!.InternalElementId;

            var timeStepAndResults = new List<ITimeStepAndFiniteElementResult>();
            var stressComputer = checks.StressComputer;
            var displacementResultSource = checks.CompletionMessage!.DisplacementResultSource;
            // When no interval is given, the bounds default to the widest doubles, so the whole
            // displacement history is used.
            double timeStart = checks.TimeSeriesInterval?.TimeStart ?? double.MinValue;
            double timeEnd = checks.TimeSeriesInterval?.TimeEnd ?? double.MaxValue;
            foreach (var (resultCase, elementDisplacement) in displacementResultSource!.GetElementDisplacementHistory(
                            internalElementId, timeStart, timeEnd))
            {
                var finiteElementResultCase = FiniteElementResultCaseFactory.Create(resultCase);

                var resultPointStresses = stressComputer!.ResultPointStresses(resultPoints, elementDisplacement);

                // The result case's Ires value and the result specification decide the layout of
                // resultValues, which then becomes the finite element result for this step.
                Rvstress.CreateRvstressArray(finiteElementResultCase.Ires, resultSpecification, resultPointStresses, out double[] resultValues);
                var finiteElementResult = FiniteElementResultFactory.Create(finiteElementResultCase.IsComplexResultCase, resultValues, resultSpecification);

                var timeStepAndResult = TimeStepAndFiniteElementResultFactory.Create(finiteElementResultCase, finiteElementResult);

                timeStepAndResults.Add(timeStepAndResult);

                // The per-point stress objects are disposed, if they are disposable, once this
                // step's result has been built from them.
                foreach (var resultPointStress in resultPointStresses)
                {
                    (resultPointStress as IDisposable)?.Dispose();
                }
            }
            return timeStepAndResults;
        }


        /// <summary>
        /// Re-evaluates the stress history one time step at a time, for the recording observer and
        /// for the optional per-element CSV file. The first check point element is used for every
        /// step.
        /// </summary>
        private void ComputePerStepPrincipalStressesAndWrite(ElementChecks checks, List<ITimeStepAndFiniteElementResult> timeStepAndResults)
        {
            var externalElementId = checks.ElementProperties!.ExternalElementId;
            var fatigueCheckPointElement = checks.Checks.First().FatigueCheckPoint!;

            CsvWriter? csvWriter = null;
            // The CSV file is named after the external element id and placed in the working
            // directory. Its header columns come from the result points and the screening method's
            // strategy.
            if (CsvWriterOptions.WriteToCsv && WorkingDirectory is not null)
            {
                IElementScreeningMethodStrategy screeningStrategy =
                    ElementScreeningMethodStrategyFactory.Create(fatigueCheckPointElement.SesamFatigueCheckPointElementMethod);

                csvWriter = new CsvWriter(Path.Combine(WorkingDirectory, $"ElementStresses_id_{externalElementId}.csv"), null, null);
                csvWriter.WriteHeader(ScreeningCsvWriter.BuildHeader(
                    fatigueCheckPointElement.ResultPoints, screeningStrategy));
            }
            try
            {
                foreach (var timeStepAndResult in timeStepAndResults)
                {
                    // Wrapping a single step in a list yields that step's own stress state rather
                    // than a history over several steps.
                    var peaksAndValleys = fatigueCheckPointElement.ComputeTheStressHistories(
                        [timeStepAndResult], EngineeringAdaptions.NonAdapted);

                    double timeInstant = timeStepAndResult.TimeStep!.TimeInstant;
                    if (PrincipalStressHistoryObserver.IsRecording)
                    {
                        // Every check point on the element is reported with the same stress data,
                        // which comes from the first check point.
                        foreach (var elementCheck in checks.Checks)
                        {
                            PrincipalStressHistoryObserver.OnPrincipalStressComputed(
                                elementCheck.InternalElementId, elementCheck.CheckPointId, timeInstant, peaksAndValleys);
                        }
                    }
                    if (csvWriter is not null)
                    {
                        ScreeningCsvWriter.WriteRowOfStressesToCsv(peaksAndValleys,
                            timeStepAndResult.Result!.Results, timeInstant, csvWriter);
                    }
                }
            }
            finally
            {
                // The writer is disposed even if a step throws, so the file handle is released.
                csvWriter?.Dispose();
            }
        }




        /// <summary>
        /// Evaluates one check point against the shared displacement-based history. Time-step
        /// information is derived from the history, and peaks and valleys are extracted before
        /// damage is accumulated.
        /// </summary>
        private FatigueCheckPointResult ComputeElementFatigue(ElementCheck elementCheck, SestraElementProperties elementProperties,
                                                                                                List<ITimeStepAndFiniteElementResult> timeStepAndResults)
        {
            // At least two steps are needed, because the increment is taken from the first pair.
            if (timeStepAndResults.Count < 2)
            {
                throw new ArgumentException($"Unable to perform element check on element {elementCheck.ElementId}. Time history is too short. " +
                    $"Only {timeStepAndResults.Count} time steps provided.");
            }

            // The null-forgiving operator assumes every checked element has an S-N curve assigned.
            SnCurveReference snCurveReference = elementMapperSnCurve.FindAssignedObjectForElement(elementCheck.InternalElementId)!;

            double firstTimeInstant = timeStepAndResults[0].TimeStep!.TimeInstant!;
            double lastTimeInstant = timeStepAndResults[timeStepAndResults.Count - 1].TimeStep!.TimeInstant!;
            // Uniform spacing is assumed from the first two steps. For example, instants 0, 0.5,
            // …, 10 give first 0, last 10 and increment 0.5.
            double timeStepIncrement = timeStepAndResults[1].TimeStep!.TimeInstant - firstTimeInstant;

            ITimeStepInformation timeStepInformation = TimeStepInformationFactory.Create(firstTimeInstant, lastTimeInstant, timeStepIncrement);

            var peaksAndValleys = elementCheck.FatigueCheckPoint!.ComputeTheStressHistoriesDoubles(timeStepAndResults, EngineeringAdaptions.NonAdapted);
            int externalElementId = elementCheck.ElementId;
            return AccumulateDamageAndReturnCheckPointFinalResult(elementProperties, elementCheck, externalElementId, snCurveReference!,
                                                                                                timeStepInformation, peaksAndValleys);

        }


        /// <summary>
        /// Shared final stage of both message paths. It rainflow-counts the peaks and valleys,
        /// applies the S-N curve with a thickness correction, computes damage per result point, and
        /// packages everything into a publishable result.
        /// </summary>
        private FatigueCheckPointResult AccumulateDamageAndReturnCheckPointFinalResult(SestraElementProperties elementProperties, ElementCheck elementCheck,
                            int externalElementId, SnCurveReference snCurveReference, ITimeStepInformation timeStepInformation,
                            SortedDictionary<int, Dictionary<int, List<double>>> hotSpotFinalResults)
        {

            var ieltyp = elementProperties!.ResultSpecification!.Rdpoints.Ieltyp;

            // The accumulator is sized by the number of result points on the check point's stress
            // adapter. It is also configured by the element type and the screening method.
            IRainflowCycleCountElementAccumulator rainflowCycleCountAccumulator = RainflowCycleCountAccumulatorFactory.Create(
                                        elementCheck.FatigueCheckPoint!.FiniteElementStressAdapter!.ResultPoint.ResultPointNumber.Count,
                                        ieltyp,
                                        elementCheck.FatigueCheckPoint.SesamFatigueCheckPointElementMethod);
            IFatigueRunData fatigueRunData = FatigueRunDataFactory.Create(snCurveReference.SnCurveInstitution, snCurveReference.SnCurveName,
                                                                                                                            sesamCoreContext);
            
            // The correction uses the element's thickness at its centroid, and needs
            // SnCurveLibrary to be set.
            fatigueRunData.AddThicknessCorrection(elementProperties.Element!.ThicknessInTheCentroid(), SnCurveLibrary!);

            rainflowCycleCountAccumulator.Accumulate(hotSpotFinalResults, true, false);
            // Complete must follow Accumulate, because it closes out the counting. Residual
            // half-cycles left at the end are handled by the ASTM half-cycle strategy.
            rainflowCycleCountAccumulator.Complete(ResidualStrategy.AstmHalfCycle);

            if (StressRangeObserver.IsRecording)
            {
                var stressRanges = new List<ResultPointStressRanges>();
                // Groups are indexed by result point position and then by component. Position i is
                // mapped to the i-th result point number, so there can be no more groups than
                // result point numbers.
                var rainflowGroups = rainflowCycleCountAccumulator.RainflowCycleCounts;
                var resultPointNumbers = elementCheck.FatigueCheckPoint!.FiniteElementStressAdapter!.ResultPoint.ResultPointNumber;
                for (int i = 0; i < rainflowGroups.Count; i++)
                {
                    int resultPointNumber = resultPointNumbers[i];
                    for (int css = 0; css < rainflowGroups[i].Count; css++)
                    {
                        stressRanges.Add(new ResultPointStressRanges(resultPointNumber, css, rainflowGroups[i][css].Cycles));
                    }
                }
                StressRangeObserver.OnStressRangesComputed(
                    elementCheck.InternalElementId,
                    elementCheck.CheckPointId,
                    externalElementId,
                    elementCheck.FatigueCheckPoint.SesamFatigueElementCheck,
                    elementCheck.FatigueCheckPoint.SesamFatigueCheckPointSide,
                    stressRanges);
            }

            var damageList = elementCheck.FatigueCheckPoint!.ComputeDamage(fatigueRunData, rainflowCycleCountAccumulator, timeStepInformation);

            int checkPointId = elementCheck.CheckPointId;

            // Each damage entry becomes one DamageResult tagged with this check point's id.
            var resultEvaluation = new FatigueCheckPointResult.EvaluationResult()
            {
                SnCurveInstitution = snCurveReference!.SnCurveInstitution,
                SnCurveName = snCurveReference.SnCurveName,
                DamageResults = GetDamageResults(checkPointId, damageList).ToArray()
            };

            // The result point ids are collected layer by layer, in the order the adapter lists
            // them.
            var resultPointIdsPerLayer = new List<List<int>>();
            foreach (var resultPointLayer in elementCheck.FatigueCheckPoint.FiniteElementStressAdapter!.ResultPoints)
            {
                resultPointIdsPerLayer.Add(new List<int>());
                foreach (var point in resultPointLayer.ResultPoints)
                {
                    resultPointIdsPerLayer.Last().Add(point.Id);
                }
            }

            var result = new FatigueCheckPointResult()
            {
                PublishResults = true,
                RunName = RunName,
                RunDescription = RunDescription,
                RunCalculationType = RunCalculationType.ElementFatigueCheck,
                CheckPointId = checkPointId,
                CheckPointName = $"ElementCheckPoint",
                SesamEntityId = externalElementId,
                FatigueCheckPointSide = elementCheck.FatigueCheckPoint.SesamFatigueCheckPointSide,
                ElementScreeningMethod = elementCheck.FatigueCheckPoint.SesamFatigueCheckPointElementMethod,
                ElementCheckPointSpecification = new FatigueCheckPointSpecificationSestra()
                {
                    CheckPointSpecificationId = elementCheck.CheckPointId.ToString(),
                    CheckPointType = SesamFatigueCheckPointType.ElementCheckPoint,
                    CheckPoint = elementCheck.FatigueCheckPoint,
                    ElementCheck= elementCheck.FatigueCheckPoint.SesamFatigueElementCheck,
                    CheckPointSide=elementCheck.FatigueCheckPoint.SesamFatigueCheckPointSide,
                    NegativeZSurfaceResultPointIds = resultPointIdsPerLayer.First().ToArray(),
                    PositiveZSurfaceResultPointIds = resultPointIdsPerLayer.Last().ToArray(),
                },
                ResultEvaluations = new FatigueCheckPointResult.EvaluationResult[] { resultEvaluation },
                TimeSeriesLength= timeStepInformation.LastTimeStep - timeStepInformation.FirstTimeStep
            };
            return result;
        }


        /// <summary>
        /// Overload for the principal-stress path. The peaks and valleys and the time-step
        /// information arrive ready-made, so only their lengths are validated before accumulation.
        /// </summary>
        private FatigueCheckPointResult ComputeElementFatigue(ElementCheck elementCheck, SestraElementProperties elementProperties,
                        SortedDictionary<int, Dictionary<int, List<double>>> peaksAndValleys, ITimeStepInformation timeStepInformation)
        {
            foreach (var resultPoint in peaksAndValleys)
            {
                foreach (var peaksOrValleys in resultPoint.Value)
                {
                    // Every result point and component list needs at least two entries for a cycle
                    // to be counted. A single short list rejects the whole check point.
                    if (peaksOrValleys.Value.Count < 2)
                    {
                        throw new ArgumentException($"Unable to perform element check on element {elementCheck.ElementId}. Time history is too short. " +
                            $"Only {peaksOrValleys.Value.Count} time steps provided.");
                    }
                }
            }
            var snCurveReference = elementMapperSnCurve.FindAssignedObjectForElement(elementCheck.InternalElementId);
            return AccumulateDamageAndReturnCheckPointFinalResult(elementProperties, elementCheck, elementCheck.ElementId,
                snCurveReference!, timeStepInformation, peaksAndValleys);
        }


        #region Helpers
        /// <summary>
        /// Lazily maps element damage results to DamageResult records. Index 0 of DamageValues is
        /// read as the damage and index 1 as the cycle count.
        /// </summary>
        internal static IEnumerable<DamageResult> GetDamageResults(int checkPointId, List<ElementDamageResult> damageResults)
        {
            foreach (var damageResult in damageResults)
            {
                yield return new DamageResult()
                {
                    CheckPointId = checkPointId,
                    ResultPointNumber = damageResult.ResultPointNumber,
                    PrincipalStressComponent = damageResult.PrincipalStressComponent,
                    Damage = damageResult.DamageValues[0],
                    NumberOfCycles = (int)damageResult.DamageValues[1]
                };
            }
        }

        /// <summary>
        /// Applies the K-factors assigned to the element, if any. An element with no assignment
        /// keeps whatever factors its check point element already has.
        /// </summary>
        public static void SetStressTypeKFactor(int internalElementId, ElementMapper<StressTypeKFactorsSpecification> elementMapperStressTypeKFactors, IFatigueCheckPointElement fatigueCheckPointElement)
        {
            var stressTypeKFactor = elementMapperStressTypeKFactors.FindAssignedObjectForElement(internalElementId);
            if (stressTypeKFactor == null) { return; }

            fatigueCheckPointElement.SetStressTypeKFactor(NodeHelpers.GetStressTypeKFactors(stressTypeKFactor));

        }

        /// <summary>
        /// Returns true, after publishing every check point unchecked, when either input is
        /// missing. The caller then stops. Returns false when both inputs are present and the
        /// checks should proceed.
        /// </summary>
        private bool TryHandleUninitializedElement(SestraElementProperties? elementProperties, object? stressComputer, IReadOnlyList<ElementCheck> checks)
        {
            if (elementProperties is not null && stressComputer is not null)
                return false;

            foreach (var elementCheck in checks)
            {
                PublishUncheckedResult(elementCheck);

                Log($"**WARNING**: The element checkpoint {elementCheck.CheckPointId} on element {elementCheck.ElementId} could not be checked.");
                Log($"\t\tThe most likely cause of this is that the element is of a type not supported for screening check.");
            }
            return true;
        }

        /// <summary>
        /// Publishes the check point with PublishResults false, so the result count still reaches
        /// the number the aggregation waits for.
        /// </summary>
        private void PublishUncheckedResult(ElementCheck elementCheck)
        {
            var publishResult = new FatigueCheckPointResult
            {
                PublishResults = false,
                RunName = RunName,
                RunDescription = RunDescription,
                RunCalculationType = RunCalculationType.ElementFatigueCheck,
                CheckPointId = elementCheck.CheckPointId,
                SesamEntityId = elementCheck.ElementId
            };
            // The call blocks until the publish completes, just as the other publishes in this
            // node do.
            PublishAsync(publishResult).GetAwaiter().GetResult();
        }
        #endregion
    }
}
