/*
 * Collects rainflow cycle counts of principal stress histories for finite element check points,
 * with one counter entry per result point. An element method strategy, either supplied or built
 * from the check point element method, decides whether only the first principal stress is counted
 * or the second as well. The accumulate overloads accept histories in several shapes and extract
 * the relevant series. They pass these to a shared helper that compresses them to peaks and
 * valleys and feeds the counter at the same enumeration position. Complete finalises every counter
 * into RainflowCycleCounts, and stored turning points exist only after
 * AccumulateAndStoreTurningPoints.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class RainflowCycleCountAccumulatorElement : IRainflowCycleCountElementAccumulator
    {
        private readonly SesamFiniteElementType _elementType;
        /// <summary>
        /// Entry i belongs to the i-th result point in ascending key order. The entries are created
        /// once, in the constructor.
        /// </summary>
        private readonly List<IRainflowCycleCountAccumulatorData> _rainFlowCycleCounters;
        private readonly IElementMethodStrategy _elementMethodStrategy;
        /// <summary>
        /// Created only when AccumulateAndStoreTurningPoints stores data, which GetTurningPoints
        /// detects through IsValueCreated.
        /// </summary>
        private readonly System.Lazy<List<IPeakAndValleyData>> _listOfPeakAndValleyData = new System.Lazy<List<IPeakAndValleyData>>();

        public RainflowCycleCountAccumulatorElement(
            int numberOfResultPoints,
            SesamFiniteElementType elementType,
            SesamFatigueCheckPointElementMethod sesamFatigueCheckPointElementMethod,
            IElementMethodStrategy elementMethodStrategy = null)
        {
            _elementType = elementType;
            this.SesamFatigueCheckPointElementMethod = sesamFatigueCheckPointElementMethod;
            // A supplied strategy takes precedence. Passing null builds one from the element
            // method, which is the path the factory uses.
            _elementMethodStrategy = elementMethodStrategy
                ?? ElementMethodStrategyFactory.Create(sesamFatigueCheckPointElementMethod);
            _rainFlowCycleCounters = new List<IRainflowCycleCountAccumulatorData>(numberOfResultPoints);
            RainflowCycleCounts = new List<List<IRainflowCycleCount>>(numberOfResultPoints);

            for (int resultPointIdx = 0; resultPointIdx < numberOfResultPoints; resultPointIdx++)
            {
                // Each entry gets a second counter only when the strategy counts the second
                // principal stress. Every later read of counter 2 is gated by the same strategy.
                _rainFlowCycleCounters.Add(RainflowCycleCountAccumulatorDataFactory.Create(
                    _elementMethodStrategy.CountsSecondPrincipalStress));
            }
        }

        public void AccumulateConcurrent(
            System.Collections.Concurrent.ConcurrentDictionary<int, List<HotSpotPrincipalStressResult>> hotSpotPrincipalStressResult,
            bool addFirstPoint = false,
            bool isNotFirstSequence = false)
        {
            int idx = 0;
            // The concurrent input is copied into a sorted dictionary, so positions follow
            // ascending keys as in the other Accumulate overloads.
            foreach (KeyValuePair<int, List<HotSpotPrincipalStressResult>> resultPoint in new SortedDictionary<int, List<HotSpotPrincipalStressResult>>(hotSpotPrincipalStressResult))
            {
                List<double> principalStress1List = GetStressValuesOnly(
                    0, resultPoint.Value);
                // The second series is extracted only when it will be counted; otherwise null is
                // passed and never read.
                List<double> principalStress2List = _elementMethodStrategy.CountsSecondPrincipalStress
                    ? GetStressValuesOnly(1, resultPoint.Value)
                    : null;

                AccumulateResultPoint(resultPoint.Key, idx, principalStress1List, principalStress2List, addFirstPoint);
                ++idx;
            }
        }

        public void Accumulate(
                    System.Collections.Generic.SortedDictionary<int, List<HotSpotPrincipalStressResult>> hotSpotPrincipalStressResult,
                    bool addFirstPoint = false,
                    bool isNotFirstSequence = false)
        {
            int idx = 0;
            foreach (KeyValuePair<int, List<HotSpotPrincipalStressResult>> resultPoint in hotSpotPrincipalStressResult)
            {
                List<double> principalStress1List = GetStressValuesOnly(
                    0, resultPoint.Value);
                List<double> principalStress2List = _elementMethodStrategy.CountsSecondPrincipalStress
                    ? GetStressValuesOnly(1, resultPoint.Value)
                    : null;

                AccumulateResultPoint(resultPoint.Key, idx, principalStress1List, principalStress2List, addFirstPoint);
                ++idx;
            }
        }

        public void Accumulate(
                    System.Collections.Generic.SortedDictionary<int, System.Collections.Generic.Dictionary<int, List<double>>> hotSpotPrincipalStressResult,
                    bool addFirstPoint = false,
                    bool isNotFirstSequence = false)
        {
            int idx = 0;
            foreach (KeyValuePair<int, System.Collections.Generic.Dictionary<int, List<double>>> resultPoint in hotSpotPrincipalStressResult)
            {
                // A missing key leaves the list null. A missing key 0 always throws in
                // AccumulateResultPoint, while a missing key 1 throws only when the strategy
                // counts the second principal stress.
                resultPoint.Value.TryGetValue(0, out List<double> principalStress1List);
                resultPoint.Value.TryGetValue(1, out List<double> principalStress2List);

                AccumulateResultPoint(resultPoint.Key, idx, principalStress1List, principalStress2List, addFirstPoint);
                ++idx;
            }
        }

        /// <summary>
        /// Finalises each entry in order and appends one list per result point: the first counter,
        /// then the second when it is counted. The property is not cleared beforehand.
        /// </summary>
        public void Complete(ResidualStrategy halfCycleStrategy)
        {
            foreach (IRainflowCycleCountAccumulatorData rainFlowCycleCounter in _rainFlowCycleCounters)
            {
                List<IRainflowCycleCount> rainflowCycleCounts = new List<IRainflowCycleCount>();

                {
                    rainFlowCycleCounter.RainFlowCycleCounter1.CountFinal(halfCycleStrategy);
                    rainflowCycleCounts.Add(rainFlowCycleCounter.RainFlowCycleCounter1);

                    if (_elementMethodStrategy.CountsSecondPrincipalStress)
                    {
                        rainFlowCycleCounter.RainFlowCycleCounter2.CountFinal(halfCycleStrategy);
                        rainflowCycleCounts.Add(rainFlowCycleCounter.RainFlowCycleCounter2);
                    }
                }

                this.RainflowCycleCounts.Add(rainflowCycleCounts);
            }
        }

        public List<List<IRainflowCycleCount>> RainflowCycleCounts { get; }

        /// <summary>
        /// Unlike the Accumulate overloads, this takes final results and calls Compute with RPRINC1
        /// and RPRINC2 rather than ComputeElement. It stores each compressed set before counting
        /// it.
        /// </summary>
        public void AccumulateAndStoreTurningPoints(
                    System.Collections.Generic.SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults,
                    bool addFirstPoint = false,
                    bool isNotFirstSequence = false)
        {
            int idx = 0;
            foreach (KeyValuePair<int, List<HotSpotFinalResult>> resultPoint in hotSpotFinalResults)
            {
                {
                    IPeakAndValleyData peakAndValleyData1 = PeakAndValleyCompression.Compute(
                        RdstressCompRef.RPRINC1,
                        resultPoint.Value,
                        addFirstPoint);

                    // When two principal stresses are counted, the stored entries alternate first,
                    // second for each result point.
                    _listOfPeakAndValleyData.Value.Add(peakAndValleyData1);

                    _rainFlowCycleCounters[idx].RainFlowCycleCounter1.Count(
                        peakAndValleyData1, false);

                    if (_elementMethodStrategy.CountsSecondPrincipalStress)
                    {
                        IPeakAndValleyData peakAndValleyData2 = PeakAndValleyCompression.Compute(
                            RdstressCompRef.RPRINC2,
                            resultPoint.Value,
                            addFirstPoint);

                        _listOfPeakAndValleyData.Value.Add(peakAndValleyData2);

                        _rainFlowCycleCounters[idx].RainFlowCycleCounter2.Count(
                            peakAndValleyData2, false);
                    }
                }

                ++idx;
            }
        }

        /// <summary>
        /// Throws until AccumulateAndStoreTurningPoints has created the list. An empty input to
        /// that method never creates it.
        /// </summary>
        public List<IPeakAndValleyData> GetTurningPoints()
        {
            if (_listOfPeakAndValleyData.IsValueCreated)
            {
                return _listOfPeakAndValleyData.Value;
            }
            else
            {
                throw new System.ApplicationException("RainflowCycleCountAccumulatorElement.GetTurningPoints - use AccumulateAndStoreTurningPoints instead of Accumulate");
            }
        }

        /// <summary>
        /// Lists only the first counter of each result point, even when a second one exists.
        /// </summary>
        public List<IRainflowCycleCounter> RainflowCycleCounters
        {
            get
            {
                List<IRainflowCycleCounter> rainflowCycleCounters = new List<IRainflowCycleCounter>();

                foreach (RainflowCycleCountAccumulatorElement.IRainflowCycleCountAccumulatorData counter
                         in _rainFlowCycleCounters)
                {
                    rainflowCycleCounters.Add(counter.RainFlowCycleCounter1);
                }

                return rainflowCycleCounters;
            }
        }

        public SesamFatigueCheckPointElementMethod SesamFatigueCheckPointElementMethod { get; }

        /// <summary>
        /// Shared by all Accumulate overloads: validates, compresses and counts the histories of
        /// one result point at position idx.
        /// </summary>
        private void AccumulateResultPoint(
            int resultPointKey,
            int idx,
            List<double> principalStress1List,
            List<double> principalStress2List,
            bool addFirstPoint)
        {
            if (principalStress1List == null)
            {
                throw new System.InvalidOperationException(
                    $"Result point {resultPointKey} has no stress data for principal stress key 0.");
            }

            {
                IPeakAndValleyData peakAndValleyData1 = PeakAndValleyCompression.ComputeElement(
                    RdstressCompRef.S_Principle,
                    principalStress1List,
                    addFirstPoint);

                // The first counter is updated before the second series is checked. A null key 1
                // list therefore throws after this point's first principal stress has already been
                // counted.
                _rainFlowCycleCounters[idx].RainFlowCycleCounter1.Count(
                    peakAndValleyData1, false);

                if (_elementMethodStrategy.CountsSecondPrincipalStress)
                {
                    if (principalStress2List == null)
                    {
                        throw new System.InvalidOperationException(
                            $"Result point {resultPointKey} has no stress data for principal stress key 1.");
                    }

                    IPeakAndValleyData peakAndValleyData2 = PeakAndValleyCompression.ComputeElement(
                        RdstressCompRef.S_Principle,
                        principalStress2List,
                        addFirstPoint);

                    _rainFlowCycleCounters[idx].RainFlowCycleCounter2.Count(
                        peakAndValleyData2, false);
                }
            }
        }

        /// <summary>
        /// Picks one component from each result's PrincipalStress array and keeps history order.
        /// The callers use 0 for the first series and 1 for the second, and an empty input gives an
        /// empty list.
        /// </summary>
        private static List<double> GetStressValuesOnly(
            int componentIndex,
            List<HotSpotPrincipalStressResult> hotSpotPrincipalStress)
        {
            List<double> stresses = new List<double>(hotSpotPrincipalStress.Count);

            foreach (HotSpotPrincipalStressResult oneResult in hotSpotPrincipalStress)
            {
                stresses.Add(oneResult.PrincipalStress[componentIndex]);
            }

            return stresses;
        }

        internal interface IRainflowCycleCountAccumulatorData
        {
            IRainflowCycleCounter RainFlowCycleCounter1 { get; }

            IRainflowCycleCounter RainFlowCycleCounter2 { get; }
        }

        internal static class RainflowCycleCountAccumulatorDataFactory
        {
            public static IRainflowCycleCountAccumulatorData Create(bool countsSecondPrincipalStress)
            {
                return new RainflowCycleCountAccumulatorData(countsSecondPrincipalStress);
            }
        }

        internal class RainflowCycleCountAccumulatorData : IRainflowCycleCountAccumulatorData
        {
            public RainflowCycleCountAccumulatorData(bool countsSecondPrincipalStress)
            {
                this.RainFlowCycleCounter1 =
                    RainFlowCycleCountingBy4PointFactory.CreateCounter();

                // Left null when it is not needed. It is read only when the same strategy flag
                // says the second principal stress is counted.
                this.RainFlowCycleCounter2 = countsSecondPrincipalStress
                    ? RainFlowCycleCountingBy4PointFactory.CreateCounter()
                    : null;
            }

            public IRainflowCycleCounter RainFlowCycleCounter1 { get; }

            public IRainflowCycleCounter RainFlowCycleCounter2 { get; }
        }
    }
}
