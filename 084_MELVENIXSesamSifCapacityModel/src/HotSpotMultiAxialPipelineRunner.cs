/*
 * Assesses fatigue at one hot spot and packs the result into a Pvfatdam record. It checks the S-N
 * sector selector, analyses principal-stress angles per result point and counts rainflow cycles.
 * It then derives shear/normal ratios and direction changes, classifies each result point, and
 * computes damage once per distinct S-N curve pair used by the accepted points. Finally it
 * aggregates that damage into a perpendicular and a parallel sector. An invalid selector or an
 * all-skipped classification returns early with no damage. Count mismatches between stages throw
 * ApplicationException. One rainflow accumulator per call is filled and completed before the
 * ratio, direction-change and damage steps read its cycle counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Holds only the injected collaborators and settings in readonly fields. Each ProcessHotSpot
    /// call builds its own accumulator and collections, so no per-hot-spot state carries over
    /// between calls.
    /// </summary>
    public sealed class HotSpotMultiAxialPipelineRunner : IHotSpotMultiAxialPipelineRunner
    {
        private readonly IAngleAssessmentFactory _angleAssessmentFactory;
        private readonly IDamageClassificationAssessmentFactory _damageClassificationAssessmentFactory;
        private readonly ISectorDamageAggregator _sectorDamageAggregator;
        /// <summary>
        /// Optional: when null, step 4 yields null ratios and the classification factory receives
        /// null for them.
        /// </summary>
        private readonly IShearNormalRatioStrategy? _shearNormalRatioStrategy;
        private readonly IDirectionChangeCriterionStrategy _directionChangeCriterionStrategy;
        private readonly IRainflowCycleCountAccumulatorFactory _rainflowCycleCountAccumulatorFactory;
        private readonly IFatigueRunDataFactory _fatigueRunDataFactory;
        /// <summary>
        /// Passed to the accumulator's Complete call, once per hot spot.
        /// </summary>
        private readonly ResidualStrategy _residualStrategy;
        /// <summary>
        /// Used only for the thickness correction applied to each curve pair's run data before
        /// damage is computed.
        /// </summary>
        private readonly ISnCurveLibrary _snCurveLibrary;

        /// <summary>
        /// Every reference argument except shearNormalRatioStrategy is null-checked, so the
        /// optional ratio strategy is the only collaborator that may be missing.
        /// </summary>
        public HotSpotMultiAxialPipelineRunner(
            IAngleAssessmentFactory angleAssessmentFactory,
            IDamageClassificationAssessmentFactory damageClassificationAssessmentFactory,
            ISectorDamageAggregator sectorDamageAggregator,
            IShearNormalRatioStrategy? shearNormalRatioStrategy,
            IDirectionChangeCriterionStrategy directionChangeCriterionStrategy,
            IRainflowCycleCountAccumulatorFactory rainflowCycleCountAccumulatorFactory,
            IFatigueRunDataFactory fatigueRunDataFactory,
            ResidualStrategy residualStrategy,
            ISnCurveLibrary snCurveLibrary)
        {
            _angleAssessmentFactory = angleAssessmentFactory
                ?? throw new ArgumentNullException(nameof(angleAssessmentFactory));
            _damageClassificationAssessmentFactory = damageClassificationAssessmentFactory
                ?? throw new ArgumentNullException(nameof(damageClassificationAssessmentFactory));
            _sectorDamageAggregator = sectorDamageAggregator
                ?? throw new ArgumentNullException(nameof(sectorDamageAggregator));
            _shearNormalRatioStrategy = shearNormalRatioStrategy;
            _directionChangeCriterionStrategy = directionChangeCriterionStrategy
                ?? throw new ArgumentNullException(nameof(directionChangeCriterionStrategy));
            _rainflowCycleCountAccumulatorFactory = rainflowCycleCountAccumulatorFactory
                ?? throw new ArgumentNullException(nameof(rainflowCycleCountAccumulatorFactory));
            _fatigueRunDataFactory = fatigueRunDataFactory
                ?? throw new ArgumentNullException(nameof(fatigueRunDataFactory));
            _residualStrategy = residualStrategy; // enum, not reference — no null check
            _snCurveLibrary = snCurveLibrary
                ?? throw new ArgumentNullException(nameof(snCurveLibrary));
        }

        /// <summary>
        /// Returns a single output object whose processed/skippedRed flags tell the caller which of
        /// the three exits was taken: invalid selector (processed false), all points Red (processed
        /// true, skipped), or full damage with a Pvfatdam.
        /// </summary>
        public HotSpotPipelineHotSpotOutput ProcessHotSpot(HotSpotPipelineTask task)
        {
            // The two id parts appear in every error message and are written into the record as
            // its checkPointId and sesamEntityNumber slots.
            var (ltseqs, st) = task.HotSpotModelId;
            var cph = task.FatigueCheckPointHotSpot;
            var finalResults = task.HotSpotFinalResults;
            var timeStepInformation = task.TimeStepInformation;
            var selector = task.SnCurveSectorSelector;

            // Linear hot-spot types map to 1 and all others to 2. The value sizes the rainflow
            // accumulator, is echoed in the output and is passed as BuildPvfatdam's last argument.
            var fatigueCheckPointSide = cph.FatigueCheckPointSpecification.Type == SesamFatigueHotSpotType.Linear ? 1 : 2;

            // This check runs before the selector check, so an empty hot spot throws even when the
            // selector is invalid.
            if (finalResults.Count == 0)
            {
                throw new ApplicationException(
                    $"Hot spot ({ltseqs}, {st}): HotSpotFinalResults contains no result points.");
            }

            // ── 1. 0° consistency check ──
            if (!selector.IsValid)
            {
                // No angle, rainflow or classification work has been done yet, so every assessment
                // field is null.
                return new HotSpotPipelineHotSpotOutput(
                    task.HotSpotModelId,
                    fatigueCheckPointSide,
                    processed: false,
                    skippedRed: true,
                    skipCause: "S-N curve sector selector invalid (0° consistency check failed).",
                    angleAssessment: null,
                    classificationAssessment: null,
                    damagePerCurve: null,
                    sectorDamageAggregationResult: null,
                    pvfatdam: null);
            }

            // ── 2. Angle analysis ──
            var angleAssessment = _angleAssessmentFactory.Create(
                task.HotSpotModelId, cph.HotSpotPrincipalStressAngles, finalResults);

            // Its keys later become the full list of result-point ids handed to the sector
            // aggregator, including points that end up skipped.
            var angleAnalysis = angleAssessment.AngleAnalysisPerResultPoint;

            // The angle stage must yield exactly one entry per result point; any other count
            // aborts the hot spot rather than silently dropping points.
            if (angleAnalysis.Count != finalResults.Count)
            {
                throw new ApplicationException(
                    $"Hot spot ({ltseqs}, {st}): AngleAnalysisPerResultPoint count ({angleAnalysis.Count}) != hotSpotFinalResults count ({finalResults.Count}).");
            }

            // ── 3. Rainflow ──
            var accumulator = _rainflowCycleCountAccumulatorFactory.Create(fatigueCheckPointSide);
            // Accumulate must come before Complete, and both must run before RainflowCycleCounts
            // is read in steps 4 and 8.
            accumulator.Accumulate(finalResults);
            accumulator.Complete(_residualStrategy);

            // ── 4. Ratio + direction-change criteria ──
            var shearNormalRatiosPerResultPoint = _shearNormalRatioStrategy?.Compute(
                finalResults,
                accumulator.RainflowCycleCounts);
            // Direction changes are always computed, while the ratios above are only computed when
            // a ratio strategy was injected. Both read the same completed cycle counts.
            var directionChanges = _directionChangeCriterionStrategy.Compute(
                angleAnalysis,
                finalResults,
                accumulator.RainflowCycleCounts);

            // ── 5. Sector classification ──
            var classificationAssessment = _damageClassificationAssessmentFactory.Create(
                task.HotSpotModelId,
                angleAssessment,
                selector,
                shearNormalRatiosPerResultPoint,
                directionChanges);

            // ── 6. All-out gate ──
            if (classificationAssessment.AllSkipped)
            {
                // Processed is true here because angles and classification were computed, and they
                // are returned for inspection even though no damage is produced.
                return new HotSpotPipelineHotSpotOutput(
                    task.HotSpotModelId,
                    fatigueCheckPointSide,
                    processed: true,
                    skippedRed: true,
                    skipCause: "All result points classified as Red (non-proportional).",
                    angleAssessment: angleAssessment,
                    classificationAssessment: classificationAssessment,
                    damagePerCurve: null,
                    sectorDamageAggregationResult: null,
                    pvfatdam: null);
            }

            // ── 7. Filter classification map to accepted-only entries ──
            var acceptedClassifications = new SortedDictionary<int, IDamageClassificationAnalysis>();
            // Copies into a SortedDictionary so accepted points are ordered by ascending
            // result-point id whatever order the classification map uses. Skipped points are
            // dropped; for example, ids {3: skipped, 1: accepted, 7: accepted} become {1, 7}.
            foreach (var (resultPointId, analysis) in classificationAssessment.ClassificationPerResultPoint)
            {
                if (!analysis.Skipped)
                {
                    acceptedClassifications[resultPointId] = analysis;
                }
            }

            // ── 8. Per-curve damage compute ──
            var damagePerCurve = ComputeDamagePerCurve(
                acceptedClassifications,
                cph,
                accumulator,
                timeStepInformation);

            // ── 9. Sector accumulate ──
            var resultPointIdsInHotSpot = angleAnalysis.Keys.ToList();
            // The aggregator receives both the accepted subset and every result-point id in the
            // hot spot, together with the per-curve damage and the time-history length.
            var aggregationResult = _sectorDamageAggregator.Aggregate(
                task.HotSpotModelId,
                acceptedClassifications,
                resultPointIdsInHotSpot,
                damagePerCurve,
                timeStepInformation.LengthOfTimeHistory);

            var perpResultsList = aggregationResult.PerpResults;
            var parResultsList = aggregationResult.ParResults;
            var bestPerpAngle = aggregationResult.BestPerpAngle;
            var bestParAngle = aggregationResult.BestParAngle;

            // The sector aggregator must return exactly one perpendicular and one parallel result
            // per accepted point; the two checks enforce this before the lists are written into
            // the record.
            if (perpResultsList.Count != acceptedClassifications.Count)
            {
                throw new ApplicationException(
                    $"Hot spot ({ltseqs}, {st}): perpResultsList count ({perpResultsList.Count}) != acceptedClassifications count ({acceptedClassifications.Count}).");
            }
            if (parResultsList.Count != acceptedClassifications.Count)
            {
                throw new ApplicationException(
                    $"Hot spot ({ltseqs}, {st}): parResultsList count ({parResultsList.Count}) != acceptedClassifications count ({acceptedClassifications.Count}).");
            }

            // ── 10. Build Pvfatdam ──
            var sectorPerpResults = FatigueSectorFactory.Create();
            // If the perpendicular list is empty, a single result created from (1, 0, 0) is used
            // so the critical-plane candidate still holds one entry.
            sectorPerpResults.AddCriticalPlaneCandidate(
                FatigueCriticalPlaneFactory.Create(
                    bestPerpAngle,
                    perpResultsList.Count <= 0 ? [FatigueDamageResultFactory.Create(1, 0, 0)] : perpResultsList));
            // These two angles are written verbatim into the record as the perpendicular sector's
            // first and last candidate angles.
            sectorPerpResults.FirstCriticalPlaneCandidateAngle = -60;
            sectorPerpResults.LastCriticalPlaneCandidateAngle = 60;

            var sectorParResults = FatigueSectorFactory.Create();
            sectorParResults.AddCriticalPlaneCandidate(
                FatigueCriticalPlaneFactory.Create(
                    bestParAngle,
                    parResultsList.Count <= 0 ? [FatigueDamageResultFactory.Create(1, 0, 0)] : parResultsList));
            // The parallel sector's candidate-angle bounds, written into the record the same way.
            sectorParResults.FirstCriticalPlaneCandidateAngle = 45;
            sectorParResults.LastCriticalPlaneCandidateAngle = 90;

            // Sector order in this list fixes the order in the record: perpendicular first, then
            // parallel.
            var pvfatdam = BuildPvfatdam(
                task.ResultId,
                ltseqs,
                st,
                task.FatigueCheckPointSide,
                [sectorPerpResults, sectorParResults],
                timeStepInformation.LengthOfTimeHistory,
                fatigueCheckPointSide);

            // ── 11. Output ──
            return new HotSpotPipelineHotSpotOutput(
                task.HotSpotModelId,
                fatigueCheckPointSide,
                processed: true,
                skippedRed: false,
                skipCause: null,
                angleAssessment: angleAssessment,
                classificationAssessment: classificationAssessment,
                damagePerCurve: damagePerCurve,
                sectorDamageAggregationResult: aggregationResult,
                pvfatdam: pvfatdam);
        }

        /// <summary>
        /// Returns damages keyed by S-N curve pair, each an (institution, name) taken from the P1,
        /// P2 and Eff selected sectors. Because of Distinct, a pair used by several arms or points
        /// is computed once. For example, two accepted points whose three arms all select the same
        /// curve give one key and one ComputeDamage call.
        /// </summary>
        private Dictionary<(string Sti, string Melvenix), List<(int RainflowCycleCountsIndex, double[] Damages)>> ComputeDamagePerCurve(
            SortedDictionary<int, IDamageClassificationAnalysis> acceptedClassifications,
            IFatigueCheckPointHotSpot fatigueCheckPointHotSpot,
            IRainflowCycleCountAccumulator rainflowCycleCountAccumulator,
            ITimeStepInformation timeStepInformation)
        {
            // Collect unique curve pairs across P1/P2/Eff arms.
            var neededCurvePairs = acceptedClassifications.Values
                .SelectMany(v => new[]
                {
                    (v.SelectedSectorP1.Institution, v.SelectedSectorP1.Name),
                    (v.SelectedSectorP2.Institution, v.SelectedSectorP2.Name),
                    (v.SelectedSectorEff.Institution, v.SelectedSectorEff.Name)
                })
                .Distinct()
                .ToList();

            var result = new Dictionary<(string Sti, string Melvenix), List<(int RainflowCycleCountsIndex, double[] Damages)>>();
            // The tuple parts are the institution and the name of the selected sector, in that
            // order, and they form the dictionary key.
            foreach (var (likeCurve, unlikeCurve) in neededCurvePairs)
            {
                var fatigueRunData = _fatigueRunDataFactory.Create(likeCurve, unlikeCurve);
                // Thickness correction is added to the run data before it is used, so every damage
                // value reflects the hot spot's thickness.
                fatigueRunData.AddThicknessCorrection(fatigueCheckPointHotSpot.Thickness, _snCurveLibrary);
                // Keys are distinct after Distinct, so each entry is assigned exactly once. Damage
                // always uses the Simple effective-stress method here.
                result[(likeCurve, unlikeCurve)] = fatigueCheckPointHotSpot.ComputeDamage(
                    fatigueRunData,
                    rainflowCycleCountAccumulator,
                    timeStepInformation,
                    SesamFatigueHotSpotEffectiveStressMethod.Simple);
            }

            return result;
        }

        /// <summary>
        /// Flattens the record into doubles in this order. Header: total length, resultId,
        /// checkPointId, sesamEntityNumber, fatigueCheckPointSide, timeSeriesLength,
        /// numberOfResultPoints, sector count. Each sector then adds its plane count and first/last
        /// angles. Each candidate adds theta followed by a (point number, damage, cycles) triple
        /// per result.
        /// </summary>
        private static Pvfatdam BuildPvfatdam(
            int resultId,
            int checkPointId,
            int sesamEntityNumber,
            int fatigueCheckPointSide,
            List<IFatigueSector> pvfatdamSectors,
            double timeSeriesLength,
            int numberOfResultPoints)
        {
            // The leading 8 only reserves the first slot, which is overwritten with the total
            // length once the array is built.
            var resultsList = new List<double>
            {
                8,
                resultId,
                checkPointId,
                sesamEntityNumber,
                fatigueCheckPointSide,
                timeSeriesLength,
                numberOfResultPoints,
                pvfatdamSectors.Count
            };

            foreach (var sector in pvfatdamSectors)
            {
                resultsList.Add(sector.NumberOfCriticalPlanes);
                resultsList.Add(sector.FirstCriticalPlaneCandidateAngle);
                resultsList.Add(sector.LastCriticalPlaneCandidateAngle);

                foreach (var criticalPlaneCandidate in sector.CriticalPlaneCandidates)
                {
                    resultsList.Add(criticalPlaneCandidate.Theta);

                    foreach (var results in criticalPlaneCandidate.Results)
                    {
                        resultsList.Add(results.ResultPointNumber);
                        resultsList.Add(results.Damage);
                        resultsList.Add(results.Cycles);
                    }
                }
            }

            var resultsValues = resultsList.ToArray();

            // The length includes this slot itself. Two sectors each with one candidate holding
            // one result give 8 + 2 × (3 + 1 + 3) = 22.
            resultsValues[0] = resultsValues.Length;

            var fatigueSectorPerpResult = new Pvfatdam(resultsValues);

            return fatigueSectorPerpResult;
        }
    }
}
