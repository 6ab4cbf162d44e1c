/*
 * Collects rainflow cycle counts for hot spot stress histories on the CF12 effective stress route,
 * with one counter entry per result point. The plate multi-direction method chosen at construction
 * fixes which counters exist: one counting SIGM3, one counting SIGM4, or both. Each accumulate
 * variant walks the result points in ascending key order. For each point it reduces the stress
 * history to peaks and valleys and feeds them to the counter entry at the same position. Complete
 * then finalises every counter and publishes the results in RainflowCycleCounts, so accumulation
 * must come first, and GetTurningPoints works only after AccumulateAndStoreTurningPoints has
 * stored something.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class RainflowCycleCountAccumulatorCF12 : IRainflowCycleCountAccumulator
    {
        /// <summary>
        /// One entry per result point, filled in the constructor. Entry i is paired with the i-th
        /// result point by enumeration position, not by dictionary key.
        /// </summary>
        private readonly List<IRainflowCycleCountAccumulatorDataCF12> _rainFlowCycleCounters;
        /// <summary>
        /// Gates every access to RainFlowCycleCounter3, whose getter throws when that counter was
        /// not created.
        /// </summary>
        private readonly bool _isRainFlowCycleCounter3Set;
        /// <summary>
        /// Gates every access to RainFlowCycleCounter4 in the same way, so the throwing getter is
        /// never reached for a method that lacks it.
        /// </summary>
        private readonly bool _isRainFlowCycleCounter4Set;
        /// <summary>
        /// Created on first use by AccumulateAndStoreTurningPoints. GetTurningPoints uses
        /// IsValueCreated to tell whether that method has stored anything.
        /// </summary>
        private readonly System.Lazy<List<IPeakAndValleyData>> _listOfPeakAndValleyData = new System.Lazy<List<IPeakAndValleyData>>();

        public RainflowCycleCountAccumulatorCF12(
                int numberOfResultPoints,
                AssociatedStressRangeMethod associatedStressRangeMethod,
                SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod)
        {
            _rainFlowCycleCounters = new List<IRainflowCycleCountAccumulatorDataCF12>(numberOfResultPoints);
            // SIGMH sets only the SIGM3 flag, SIGMV only the SIGM4 flag, and SIGMHV both. Any
            // other method leaves both false, so accumulation does nothing per point and Complete
            // adds an empty list for each result point.
            _isRainFlowCycleCounter3Set =
                                sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod == SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.SIGMH ||
                                sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod == SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.SIGMHV;
            _isRainFlowCycleCounter4Set =
                                sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod == SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.SIGMV ||
                                sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod == SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.SIGMHV;

            // Stays empty until Complete adds one inner list per result point.
            this.RainflowCycleCounts = new List<List<IRainflowCycleCount>>(numberOfResultPoints);

            // Exactly numberOfResultPoints entries are created. Passing in more result points
            // later makes the list indexer throw ArgumentOutOfRangeException during accumulation,
            // and with zero entries any nonempty input throws.
            for (int resultPointIdx = 0; resultPointIdx < numberOfResultPoints; resultPointIdx++)
            {
                _rainFlowCycleCounters.Add(RainflowCycleCountAccumulatorDataCF12Factory.Create(
                    associatedStressRangeMethod,
                    sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod));
            }
        }

        /// <summary>
        /// Result points are matched to counters by enumeration order, and ConcurrentDictionary
        /// gives no ordering guarantee, so they are taken in ascending key order as in Accumulate.
        /// Unlike Accumulate, empty stress lists are not skipped here.
        /// </summary>
        public void AccumulateConcurrent(
                    System.Collections.Concurrent.ConcurrentDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults,
                    bool addFirstPoint = false,
                    bool isNotFirstSequence = false)
        {
            int idx = 0;
            // The concurrent entries are copied into a sorted dictionary, so keys arriving as 7,
            // 2, 5 are visited as 2, 5, 7 and go to counters 0, 1, 2.
            foreach (System.Collections.Generic.KeyValuePair<int, List<HotSpotFinalResult>> resultPoint in new SortedDictionary<int, List<HotSpotFinalResult>>(hotSpotFinalResults))
            {
                if (_isRainFlowCycleCounter3Set)
                {
                    // The SIGM3 series is reduced to its turning points, and addFirstPoint is
                    // forwarded unchanged.
                    IPeakAndValleyData peakAndValleyData3 = PeakAndValleyCompression.Compute(
                        RdstressCompRef.SIGM3,
                        resultPoint.Value,
                        addFirstPoint);

                    // SIGM3 is counted with SIGM4 passed as the associated component list,
                    // together with the full result list for this point.
                    _rainFlowCycleCounters[idx].RainFlowCycleCounter3.Count(
                        peakAndValleyData3, RdstressCompRef.SIGM3, new List<RdstressCompRef> { RdstressCompRef.SIGM4 }, resultPoint.Value);
                }

                if (_isRainFlowCycleCounter4Set)
                {
                    IPeakAndValleyData peakAndValleyData4 = PeakAndValleyCompression.Compute(
                        RdstressCompRef.SIGM4,
                        resultPoint.Value,
                        addFirstPoint);

                    // SIGM4 is counted with SIGM3 and TAU34 as the associated components.
                    _rainFlowCycleCounters[idx].RainFlowCycleCounter4.Count(
                        peakAndValleyData4, RdstressCompRef.SIGM4, new List<RdstressCompRef> { RdstressCompRef.SIGM3, RdstressCompRef.TAU34 }, resultPoint.Value);
                }

                // Advances whether or not a branch ran, so the position stays aligned with the
                // counter list.
                ++idx;
            }
        }

        public void Accumulate(
                    System.Collections.Generic.SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults,
                    bool addFirstPoint = false,
                    bool isNotFirstSequence = false)
        {
            int idx = 0;
            foreach (KeyValuePair<int, List<HotSpotFinalResult>> resultPoint in hotSpotFinalResults)
            {
                // An empty history is skipped, but idx still advances below, so later points keep
                // their own counters.
                if (resultPoint.Value.Count > 0)
                {
                    if (_isRainFlowCycleCounter3Set)
                    {
                        IPeakAndValleyData peakAndValleyData3 = PeakAndValleyCompression.Compute(
                            RdstressCompRef.SIGM3,
                            resultPoint.Value,
                            addFirstPoint);

                        _rainFlowCycleCounters[idx].RainFlowCycleCounter3.Count(
                            peakAndValleyData3, RdstressCompRef.SIGM3, new List<RdstressCompRef> { RdstressCompRef.SIGM4 }, resultPoint.Value);
                    }

                    if (_isRainFlowCycleCounter4Set)
                    {
                        IPeakAndValleyData peakAndValleyData4 = PeakAndValleyCompression.Compute(
                            RdstressCompRef.SIGM4,
                            resultPoint.Value,
                            addFirstPoint);

                        _rainFlowCycleCounters[idx].RainFlowCycleCounter4.Count(
                            peakAndValleyData4, RdstressCompRef.SIGM4, new List<RdstressCompRef> { RdstressCompRef.SIGM3, RdstressCompRef.TAU34 }, resultPoint.Value);
                    }
                }

                ++idx;
            }
        }

        /// <summary>
        /// Finalises each entry in result point order with the given residual strategy. It appends
        /// one list per point, holding the SIGM3 counter and then the SIGM4 counter where present.
        /// The property is not cleared first, so a second call appends a further set of lists.
        /// </summary>
        public void Complete(ResidualStrategy halfCycleStrategy)
        {
            foreach (IRainflowCycleCountAccumulatorDataCF12 rainFlowCycleCounter in _rainFlowCycleCounters)
            {
                List<IRainflowCycleCount> rainflowCycleCounts = new List<IRainflowCycleCount>();

                if (_isRainFlowCycleCounter3Set)
                {
                    rainFlowCycleCounter.RainFlowCycleCounter3.CountFinal(halfCycleStrategy);
                    rainflowCycleCounts.Add(rainFlowCycleCounter.RainFlowCycleCounter3);
                }

                if (_isRainFlowCycleCounter4Set)
                {
                    rainFlowCycleCounter.RainFlowCycleCounter4.CountFinal(halfCycleStrategy);
                    rainflowCycleCounts.Add(rainFlowCycleCounter.RainFlowCycleCounter4);
                }

                this.RainflowCycleCounts.Add(rainflowCycleCounts);
            }
        }

        /// <summary>
        /// The outer index is the result point position. Each inner list holds zero, one or two
        /// counters depending on the constructor flags.
        /// </summary>
        public List<List<IRainflowCycleCount>> RainflowCycleCounts { get; }

        /// <summary>
        /// Follows the same flow as AccumulateConcurrent, without skipping empty histories. It also
        /// appends each computed peak and valley set to the turning point list before counting it.
        /// </summary>
        public void AccumulateAndStoreTurningPoints(
            System.Collections.Generic.SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults,
            bool addFirstPoint = false,
            bool isNotFirstSequence = false)
        {
            int idx = 0;
            foreach (KeyValuePair<int, List<HotSpotFinalResult>> resultPoint in hotSpotFinalResults)
            {

                if (_isRainFlowCycleCounter3Set)
                {
                    IPeakAndValleyData peakAndValleyData3 = PeakAndValleyCompression.Compute(
                        RdstressCompRef.SIGM3,
                        resultPoint.Value,
                        addFirstPoint);           
                    
                    // The list only grows across calls. For SIGMHV, entries alternate per result
                    // point, so points A and B give A3, A4, B3, B4.
                    _listOfPeakAndValleyData.Value.Add(peakAndValleyData3);
                    
                    _rainFlowCycleCounters[idx].RainFlowCycleCounter3.Count(
                        peakAndValleyData3, RdstressCompRef.SIGM3, new List<RdstressCompRef> { RdstressCompRef.SIGM4 }, resultPoint.Value);
                }

                if (_isRainFlowCycleCounter4Set)
                {
                    IPeakAndValleyData peakAndValleyData4 = PeakAndValleyCompression.Compute(
                        RdstressCompRef.SIGM4,
                        resultPoint.Value,
                        addFirstPoint);      
                    
                    _listOfPeakAndValleyData.Value.Add(peakAndValleyData4);
                    
                    _rainFlowCycleCounters[idx].RainFlowCycleCounter4.Count(
                        peakAndValleyData4, RdstressCompRef.SIGM4, new List<RdstressCompRef> { RdstressCompRef.SIGM3, RdstressCompRef.TAU34 }, resultPoint.Value);
                }

                ++idx;
            }
        }

        /// <summary>
        /// Throws ApplicationException until the lazy list exists. An empty input, or neither flag
        /// set, never creates it, so those cases throw even after AccumulateAndStoreTurningPoints.
        /// </summary>
        public List<IPeakAndValleyData> GetTurningPoints()
        {
            if (_listOfPeakAndValleyData.IsValueCreated)
            {
                return _listOfPeakAndValleyData.Value;
            }
            else
            {
                throw new System.ApplicationException("RainflowCycleCountAccumulatorCF12.GetTurningPoints - use AccumulateAndStoreTurningPoints instead of Accumulate");   
            }
        }

        /// <summary>
        /// Builds a new flat list on each read: per result point, the SIGM3 counter and then the
        /// SIGM4 counter. For SIGMHV and three points it holds six counters.
        /// </summary>
        public List<IRainflowCycleCounter> RainflowCycleCounters
        {
            get
            {
                List<IRainflowCycleCounter> rainflowCycleCounters = new List<IRainflowCycleCounter>();

                foreach (RainflowCycleCountAccumulatorCF12.IRainflowCycleCountAccumulatorDataCF12 counter
                         in _rainFlowCycleCounters)
                {
                    if (_isRainFlowCycleCounter3Set)
                    {
                        rainflowCycleCounters.Add(counter.RainFlowCycleCounter3);
                    }

                    if (_isRainFlowCycleCounter4Set)
                    {
                        rainflowCycleCounters.Add(counter.RainFlowCycleCounter4);
                    }
                }

                return rainflowCycleCounters;
            }
        }

        /// <summary>
        /// Holds the two directional counters for one result point. A getter throws when its
        /// counter was not created.
        /// </summary>
        internal interface IRainflowCycleCountAccumulatorDataCF12
        {
            IRainflowCycleCounter RainFlowCycleCounter3 { get; }

            IRainflowCycleCounter RainFlowCycleCounter4 { get; }
        }

        internal static class RainflowCycleCountAccumulatorDataCF12Factory
        {
            public static IRainflowCycleCountAccumulatorDataCF12 Create(
                AssociatedStressRangeMethod associatedStressRangeMethod,
                SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod
                            sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod)
            {
                return new RainflowCycleCountAccumulatorDataCF12(
                    associatedStressRangeMethod,
                    sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod);
            }
        }

        /// <summary>
        /// Repeats the outer class's flag logic, so each entry creates only the counters its method
        /// needs.
        /// </summary>
        internal class RainflowCycleCountAccumulatorDataCF12 : IRainflowCycleCountAccumulatorDataCF12
        {
            private readonly bool _isRainFlowCycleCounter3Set;
            private readonly bool _isRainFlowCycleCounter4Set;

            private readonly IRainflowCycleCounter _rainFlowCycleCounter3;
            private readonly IRainflowCycleCounter _rainFlowCycleCounter4;

            public RainflowCycleCountAccumulatorDataCF12(
                    AssociatedStressRangeMethod associatedStressRangeMethod,
                    SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod
                                sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod)
            {
                _isRainFlowCycleCounter3Set =
                                    sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod == SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.SIGMH ||
                                    sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod == SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.SIGMHV;
                if (_isRainFlowCycleCounter3Set)
                {
                    _rainFlowCycleCounter3 = RainFlowCycleCountingBy4PointFactory.CreateCounter(
                        1,
                        associatedStressRangeMethod);
                }

                _isRainFlowCycleCounter4Set =
                                    sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod == SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.SIGMV ||
                                    sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod == SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.SIGMHV;
                if (_isRainFlowCycleCounter4Set)
                {
                    _rainFlowCycleCounter4 = RainFlowCycleCountingBy4PointFactory.CreateCounter(
                        2,
                        associatedStressRangeMethod);
                }
            }

            /// <summary>
            /// Reading an unset counter throws rather than returning null, so callers must check
            /// the outer flags first.
            /// </summary>
            public IRainflowCycleCounter RainFlowCycleCounter3
            {
                get
                {
                    if (_isRainFlowCycleCounter3Set)
                    {
                        return _rainFlowCycleCounter3;
                    }
                    else
                    {
                        throw new System.ApplicationException("RainflowCycleCountAccumulatorDataCF12.RainFlowCycleCounter3 -- is not set.");
                    }
                }
            }

            public IRainflowCycleCounter RainFlowCycleCounter4
            {
                get
                {
                    if (_isRainFlowCycleCounter4Set)
                    {
                        return _rainFlowCycleCounter4;
                    }
                    else
                    {
                        throw new System.ApplicationException("RainflowCycleCountAccumulatorDataCF12.RainFlowCycleCounter4 -- is not set.");
                    }
                }

            }
        }
    }
}
