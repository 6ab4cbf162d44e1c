/*
 * Computes hotspot fatigue damage for one check point by sweeping the angular range of each
 * SN-curve sector in fixed steps. For every angle it rotates the hotspot stress results into that
 * direction, rainflow-counts them into a new accumulator, builds thickness-corrected run data for
 * the sector's SN curve and asks the check point for the damages. Each angle becomes one
 * evaluation tagged with its sector and angle index. The per-sector angle counts and the time-step
 * span go to the result builder. All dependencies sit in four delegate fields: the public
 * constructor wires the production factories, and the internal one lets tests supply their own.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
    using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
    using MELVENIX.Sesam.SifApi.CapacityModel;
    using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
    using MELVENIX.Sesam.Sif.CapacityModel;
    using MELVENIX.Sesam.Core.Workflow.Network;

    /// <summary>
    /// 'hstrplm' strategy: computes fatigue for a given hotspot check, one SN-curve sector at a time,
    /// across the angular range of each sector definition.
    /// </summary>
    internal sealed class HotspotPlateMultiDirFatigueStrategy : IHotspotFatigueStrategy
    {
        /// <summary>
        /// Called once per angle; the argument is the number of result points the accumulator must
        /// hold.
        /// </summary>
        private readonly Func<int, IRainflowCycleCountAccumulator> createAccumulator;
        /// <summary>
        /// Takes the SN-curve institution and name of a sector and returns the run data used for
        /// one damage calculation.
        /// </summary>
        private readonly Func<string, string, IFatigueRunData> createFatigueRunData;
        /// <summary>
        /// Converts the check id and per-point cycle counts into the damage results stored on one
        /// evaluation.
        /// </summary>
        private readonly Func<int, List<(int pointId, double[] cycleCounts)>, IEnumerable<DamageResult>> mapDamageResults;
        /// <summary>
        /// Rotates the hotspot results to the given angle; the default builds a single
        /// transformation matrix from that angle converted to radians.
        /// </summary>
        private readonly Func<SortedDictionary<int, List<HotSpotFinalResult>>, double, SortedDictionary<int, List<HotSpotFinalResult>>> computeTransformedResults;

        /// <summary>
        /// Initializes a new instance of the <see cref="HotspotPlateMultiDirFatigueStrategy"/> class.
        /// </summary>
        public HotspotPlateMultiDirFatigueStrategy() : this(
            createAccumulator: (int numberOfResultPoints) =>
                RainflowCycleCountAccumulatorFactory.Create(
                    numberOfResultPoints,
                    SesamFatigueHotSpotEffectiveStressMethod.ProtectAlways,
                    AssociatedStressRangeMethod.BothPrincipalStressDirections,
                    SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.NotActive),
            createFatigueRunData: (institution, name) =>
                FatigueRunDataFactory.Create(institution, name, SesamCoreContext.ReferenceSesamCore),
            mapDamageResults: DamageResultMapper.GetDamageResults,
            computeTransformedResults: (hotspotResults, angle) =>
                FatigueCheckPointHotSpot.ComputeHotSpotFinalResultsInCp(
                    hotspotResults,
                    new List<double[]>
                    {
                        StressAlignmentComputer.ComputeTransformationMatrix(
                            FatigueCheckPointHotSpot.ComputeThetaInRadians(angle))
                    }))
        {
        }

        /// <summary>
        /// Test constructor for injecting mocked dependencies.
        /// </summary>
        internal HotspotPlateMultiDirFatigueStrategy(
            Func<int, IRainflowCycleCountAccumulator> createAccumulator,
            Func<string, string, IFatigueRunData> createFatigueRunData,
            Func<int, List<(int pointId, double[] cycleCounts)>, IEnumerable<DamageResult>> mapDamageResults,
            Func<SortedDictionary<int, List<HotSpotFinalResult>>, double, SortedDictionary<int, List<HotSpotFinalResult>>> computeTransformedResults)
        {
            // A null delegate fails construction at once instead of at the first ComputeFatigue
            // call.
            this.createAccumulator = createAccumulator ?? throw new ArgumentNullException(nameof(createAccumulator));
            this.createFatigueRunData = createFatigueRunData ?? throw new ArgumentNullException(nameof(createFatigueRunData));
            this.mapDamageResults = mapDamageResults ?? throw new ArgumentNullException(nameof(mapDamageResults));
            this.computeTransformedResults = computeTransformedResults ?? throw new ArgumentNullException(nameof(computeTransformedResults));
        }

        /// <inheritdoc/>
        public FatigueCheckPointResult ComputeFatigue(
            HotSpotCheck hotspot,
            HotspotFatigueContext context)
        {
            var checkPoint = hotspot.CheckPoint;
            // A hotspot without a model or sector list is rejected; an empty list passes, and then
            // no evaluations or sector counts are produced.
            var snCurveDefinition = hotspot.HotSpotModel?.SectorDefinitions
                ?? throw new ArgumentException("No SectorDefinitions set in Hotspot JSON");

            var evaluations = new List<FatigueCheckPointResult.EvaluationResult>();
            var checkId = hotspot.CheckPointId;

            Logger.LogInfo($"Beginning hotspot check for hotspot {hotspot.CheckPointId}.");
            var stopwatch = Stopwatch.StartNew();
            int sectorIndex = 0;
            // One entry per sector, in sector order, holding how many angles were evaluated in it.
            var numberOfStressIntervalsPerSector = new List<int>();

            foreach (var snCurveJson in snCurveDefinition)
            {
                var angleStart = HotSpotFatigueCheckNode.AngleInDegrees(snCurveJson.Start);
                var angleEnd = HotSpotFatigueCheckNode.AngleInDegrees(snCurveJson.End);
                var angleIncrement = context.AngleIncrement;

                // A sector may give its start after its end; the sweep always runs from the
                // smaller to the larger angle.
                var min = Math.Min(angleStart, angleEnd);
                // The tolerance keeps the end angle in the loop when repeated additions land
                // slightly above it; e.g. 0 to 90 in steps of 15 evaluates 0, 15, ..., 90, seven
                // angles.
                var max = Math.Max(angleStart, angleEnd) + 1E-3; // Include end angle
                // Global hotspots use one result point and every other type two; this sizes each
                // accumulator.
                var numberOfResultPoints = checkPoint!.FatigueCheckPointSpecification.Type == SesamFatigueHotSpotType.Global ? 1 : 2;
                // Angle index within the sector; after the loop it equals the number of angles
                // evaluated there.
                int i = 0;

                for (double angle = min; angle <= max; angle += angleIncrement)
                {
                    // A new accumulator per angle keeps the cycle counts of one direction out of
                    // the next.
                    var accumulator = createAccumulator(numberOfResultPoints);

                    var transformedResults = computeTransformedResults(context.HotspotResults, angle);

                    accumulator.Accumulate(transformedResults, true, false);
                    // Runs after the rotated results are accumulated and before damage is
                    // computed, using the hotspot's residual strategy.
                    accumulator.Complete(hotspot.ResidualStrategy);

                    // Run data is rebuilt for each angle from the sector's SN curve and then
                    // corrected for the check point thickness using the SN-curve library.
                    var runInputData = createFatigueRunData(snCurveJson.Institution, snCurveJson.Name);
                    runInputData.AddThicknessCorrection(hotspot.CheckPoint.Thickness, context.SnCurveLibrary);

                    // Uses the same effective stress method as the default accumulator.
                    var damages = checkPoint.ComputeDamage(
                        runInputData,
                        accumulator,
                        hotspot.TimeStepInformation,
                        SesamFatigueHotSpotEffectiveStressMethod.ProtectAlways);

                    var evaluation = new FatigueCheckPointResult.EvaluationResult
                    {
                        SnCurveInstitution = snCurveJson.Institution,
                        SnCurveName = snCurveJson.Name,
                        DamageResults = mapDamageResults(checkId, damages).ToArray(),
                        Angle = angle,
                        AngleIndex = i,
                        SectorIndex = sectorIndex
                    };

                    evaluations.Add(evaluation);
                    i++;
                }

                // Stored after the sweep so the builder can tell which evaluations belong to which
                // sector.
                numberOfStressIntervalsPerSector.Add(i);
                sectorIndex++;
            }

            stopwatch.Stop();
            Logger.LogInfo($"Hotspot check for hotspot {hotspot.CheckPointId} completed in {stopwatch.Elapsed.TotalSeconds.ToString("F2", CultureInfo.InvariantCulture)} sec.");

            // Last minus first time step; a record whose first and last steps are equal gives
            // zero.
            double durationInSeconds = hotspot.TimeStepInformation.LastTimeStep - hotspot.TimeStepInformation.FirstTimeStep;

            return FatigueCheckPointResultBuilder.Build(
                RunCalculationType.HotspotFatigueCheckPlateMultiDir,
                hotspot,
                context,
                evaluations.ToArray(),
                durationInSeconds,
                numberOfStressIntervalsPerSector.ToArray());
        }
    }
}
