/*
 * Counts rainflow cycles per result point for the multidirectional check and keeps each point's
 * counters between calls. The constructor makes one set of three counters per result point. Each
 * Accumulate or AccumulateConcurrent call compresses a point's results to peaks and valleys for
 * one stress component at a time and feeds them to that point's counters, so several calls can add
 * to the same counters. Complete must follow the last accumulate call, because it finalizes every
 * counter and only then fills RainflowCycleCounts. Counters are matched to points by position in
 * the sorted dictionary, not by key.
 */
using System.Collections.Concurrent;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;
/// <summary>
/// Accumulates rainflow counts per result point for the multidirectional check, using three 4-point
/// counters per point: the first and the second principal stress, and Sigxx (normal to the weld)
/// with Sigyy and Tauxy as associated components, as their readers take them.
/// </summary>
public class RainflowCycleCountAccumulatorS4341 : IRainflowCycleCountAccumulator
{
    /// <summary>
    /// One entry per result point, addressed by the entry's position in the dictionary being
    /// accumulated. A dictionary with more entries than numberOfResultPoints makes the list indexer
    /// throw ArgumentOutOfRangeException.
    /// </summary>
    private readonly List<IRainflowCycleCountAccumulatorData> _rainFlowCycleCounters;

    public RainflowCycleCountAccumulatorS4341(int numberOfResultPoints, AssociatedStressRangeMethod associatedStressRangeMethod)
    {
        _rainFlowCycleCounters = new List<IRainflowCycleCountAccumulatorData>(capacity: numberOfResultPoints);
        // Only the capacity is set here, so the list starts empty and gets one inner list per
        // point each time Complete runs.
        RainflowCycleCounts = new List<List<IRainflowCycleCount>>(capacity: numberOfResultPoints);
        for (int calculationPointIndex = 0; calculationPointIndex < numberOfResultPoints; calculationPointIndex++)
        {
            _rainFlowCycleCounters.Add(RainflowCycleCountAccumulatorDataFactory.Create(associatedStressRangeMethod));
        }
    }

    /// <summary>
    /// Counters are matched to dictionary entries by enumeration order, not by key; the entries
    /// are taken in ascending key order, as in Accumulate, since a ConcurrentDictionary has none.
    /// </summary>
    public void AccumulateConcurrent(ConcurrentDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults, bool addFirstPoint = false, bool isNotFirstSequence = false)
    {
        // The position in sorted key order selects the counter set, so the key values themselves
        // don't matter. For example, keys 7, 3 and 12 use counter sets 1, 0 and 2.
        int index = 0;
        foreach (var hotSpotCalcInputs in new SortedDictionary<int, List<HotSpotFinalResult>>(hotSpotFinalResults))
        {
            // Unlike Accumulate, this method doesn't skip an entry whose result list is empty, so
            // an empty list still reaches Compute and all three counters.
            var pvd1 = PeakAndValleyCompression.Compute(RdstressCompRef.PSig1, hotSpotCalcInputs.Value, addFirstPoint);
            _rainFlowCycleCounters[index].RainFlowCycleCounter1.Count(pvd1, false);

            var pvd2 = PeakAndValleyCompression.Compute(RdstressCompRef.PSig2, hotSpotCalcInputs.Value, addFirstPoint);
            _rainFlowCycleCounters[index].RainFlowCycleCounter2.Count(pvd2, false);

            var pvd3 = PeakAndValleyCompression.Compute(RdstressCompRef.Sigxx, hotSpotCalcInputs.Value, addFirstPoint);
            // The Sigxx counter also receives the raw results so it can track ranges of the two
            // associated components alongside each counted cycle.
            _rainFlowCycleCounters[index].RainFlowCycleCounter3.Count(pvd3,
                                                                      RdstressCompRef.Sigxx,
                                                                      new List<RdstressCompRef>() { RdstressCompRef.Sigyy, RdstressCompRef.Tauxy},
                                                                      hotSpotCalcInputs.Value);

            index++;
        }
    }
    /// <summary>
    /// Expects the same keys on every call, so a given point lands on the same counter set across
    /// sequences.
    /// </summary>
    public void Accumulate(SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults, bool addFirstPoint = false, bool isNotFirstSequence = false)
    {
        int index = 0;
        foreach (var hotSpotCalcInputs in hotSpotFinalResults)
        {
            // Skipping an empty result list still advances the index below. Without that, every
            // later point would feed the wrong counter set.
            if (hotSpotCalcInputs.Value.Count > 0)
            {
                var pvd1 = PeakAndValleyCompression.Compute(RdstressCompRef.PSig1, hotSpotCalcInputs.Value, addFirstPoint);
                _rainFlowCycleCounters[index].RainFlowCycleCounter1.Count(pvd1, false);

                var pvd2 = PeakAndValleyCompression.Compute(RdstressCompRef.PSig2, hotSpotCalcInputs.Value, addFirstPoint);
                _rainFlowCycleCounters[index].RainFlowCycleCounter2.Count(pvd2, false);

                var pvd3 = PeakAndValleyCompression.Compute(RdstressCompRef.Sigxx, hotSpotCalcInputs.Value, addFirstPoint);
                _rainFlowCycleCounters[index].RainFlowCycleCounter3.Count(pvd3,
                                                                          RdstressCompRef.Sigxx,
                                                                          new List<RdstressCompRef>() { RdstressCompRef.Sigyy, RdstressCompRef.Tauxy},
                                                                          hotSpotCalcInputs.Value);

            }
            index++;
        }
    }

    /// <summary>
    /// Finalizes every point's counters with the given residual strategy, in the order PSig1,
    /// PSig2, Sigxx. The counters themselves are stored, so in each inner list index 0 is PSig1,
    /// index 1 is PSig2 and index 2 is Sigxx. Each call appends one more list per point.
    /// </summary>
    public void Complete(ResidualStrategy halfCycleStrategy)
    {
        foreach (var accumulatorData in _rainFlowCycleCounters)
        {
            List<IRainflowCycleCount> rainflowCycleCounts = new List<IRainflowCycleCount>();

            accumulatorData.RainFlowCycleCounter1.CountFinal(halfCycleStrategy);
            rainflowCycleCounts.Add(accumulatorData.RainFlowCycleCounter1);

            accumulatorData.RainFlowCycleCounter2.CountFinal(halfCycleStrategy);
            rainflowCycleCounts.Add(accumulatorData.RainFlowCycleCounter2);

            accumulatorData.RainFlowCycleCounter3.CountFinal(halfCycleStrategy);
            rainflowCycleCounts.Add(accumulatorData.RainFlowCycleCounter3);

            RainflowCycleCounts.Add(rainflowCycleCounts);
        }
    }

    /// <summary>
    /// Gives each result point its own data instance, so no counter is shared between points.
    /// </summary>
    internal static class RainflowCycleCountAccumulatorDataFactory
    {
        public static IRainflowCycleCountAccumulatorData Create(AssociatedStressRangeMethod associatedStressRangeMethod)
        {
            return new RainflowCycleCountAccumulatorData(associatedStressRangeMethod);
        }
    }

    internal class RainflowCycleCountAccumulatorData : IRainflowCycleCountAccumulatorData
    {
        public RainflowCycleCountAccumulatorData(AssociatedStressRangeMethod associatedStressRangeMethod)
        {
            // The principal stress counters get no associated components and count only their own
            // component.
            RainFlowCycleCounter1 = RainFlowCycleCountingBy4PointFactory.CreateCounter();
            RainFlowCycleCounter2 = RainFlowCycleCountingBy4PointFactory.CreateCounter();
            // Only this counter tracks associated ranges; the count of 2 matches the two
            // components passed in the accumulate methods.
            RainFlowCycleCounter3 = RainFlowCycleCountingBy4PointFactory.CreateCounter(numberOfAssociatedStressComponents: 2, associatedStressRangeMethod);
        }

        public IRainflowCycleCounter RainFlowCycleCounter1 { get; }
        public IRainflowCycleCounter RainFlowCycleCounter2 { get; }
        public IRainflowCycleCounter RainFlowCycleCounter3 { get; }
    }

    internal interface IRainflowCycleCountAccumulatorData
    {
        IRainflowCycleCounter RainFlowCycleCounter1 { get; }
        IRainflowCycleCounter RainFlowCycleCounter2 { get; }
        IRainflowCycleCounter RainFlowCycleCounter3 { get; }
    }

    /// <summary>
    /// Filled only by Complete, with one list of three finalized counters per result point in
    /// dictionary order.
    /// </summary>
    public List<List<IRainflowCycleCount>> RainflowCycleCounts { get; }
    public void AccumulateAndStoreTurningPoints(SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults, bool addFirstPoint = false, bool isNotFirstSequence = false)
    {
        throw new NotImplementedException("RainflowCycleCountAccumulatorS4341.AccumulateAndStoreTurningPoints");
    }
    public List<IPeakAndValleyData> GetTurningPoints()
    {
        throw new NotImplementedException("RainflowCycleCountAccumulatorS4341.GetTurningPoints");
    }
    public List<IRainflowCycleCounter> RainflowCycleCounters
    {
        get
        {
            throw new NotImplementedException("RainflowCycleCountAccumulatorS4341.RainflowCycleCounters");
        }
    }

}
