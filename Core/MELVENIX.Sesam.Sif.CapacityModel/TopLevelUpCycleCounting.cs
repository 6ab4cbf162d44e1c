/*
 * Counts cycles in one series of alternating peaks and valleys. It pairs each leading peak with
 * either the valley just before it or the lowest valley that follows it before a higher peak
 * appears. Each pair is recorded and its two points are removed from the working lists, until at
 * most two points remain. Count returns the index pairs found in that call. CycleIndices and
 * Cycles keep growing over repeated calls, and NumberOfCycles reports that running total.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel;

using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;
using System;

public class TopLevelUpCycleCounting : IRainflowCycleCount, IRainflowCycleCounter
{
    public TopLevelUpCycleCounting()
    {
        PeakAndValleyInformation = PeakAndValleyInformationFactory.Create();
        Cycles = [];
        CycleIndices = [];
        AssociatedRanges = [];
    }

    public IPeakAndValleyInformation PeakAndValleyInformation { get; }
    public int NumberOfCycles { get => Cycles.Count; }
    public List<(double, double)> Cycles { get; set; }
    public List<(int, int)> CycleIndices { get; }
    public List<List<double>> AssociatedRanges { get; }
    public void Count(IPeakAndValleyData peakAndValleyData, CoreDefinitions.RdstressCompRef countedStressComponent, List<CoreDefinitions.RdstressCompRef> associatedStressComponents, IReadOnlyList<HotSpotFinalResult> hotSpotResults, bool isNotTheFirstSeries = false)
    {
        throw new NotImplementedException("TopLevelUpCycleCounting.Count");
    }

    public void Count(IPeakAndValleyData peakAndValleyData, List<Queue<ITurningPointAssociatedStresses>> peakAndValleyAssociatedData)
    {
        throw new NotImplementedException("TopLevelUpCycleCounting.Count");
    }

    public List<(int, int)> Count(IPeakAndValleyData peakAndValleyData, bool isNotTheFirstSeries = false)
    {
        // The peak and valley statistics of the incoming series are merged into this counter's own
        // information before any points are removed.
        PeakAndValleyInformation.Accumulate(peakAndValleyData.PeakAndValleyInformation);

        List<(double, double)> asymmetricRainFlowCycles = [];
        List<(int, int)> asymmetricRainFlowCycleIndices = [];
        List<double> localPeaksAndValleys = peakAndValleyData.PeaksAndValleys;
        List<int> localPeaksAndValleysIndex = peakAndValleyData.PeaksAndValleysIndex;

        // end if there are zero or one turning point.

        int length = localPeaksAndValleys.Count;
        // Every pass removes two or four points, so the loop always ends. Zero, one or two
        // remaining turning points are left uncounted.
        while (length > 2)
        {
            //////////////////////////////////////////////////////////////////////////
            //  2  //  BEGIN START SCENARIO with the classification of scenarios  // 
            //////////////////////////////////////////////////////////////////////////

            bool isNegativeMeanStressFirstPeak = false;
            int firstRfcStressIndex;
            // A rise from point 0 to point 1 makes point 1 the first candidate peak. A fall makes
            // point 0 a peak, so point 2 becomes the candidate instead.
            if (localPeaksAndValleys[0] < localPeaksAndValleys[1]) // positive mean stress
            {
                firstRfcStressIndex = 1;
            }
            else // negative mean stress
            {
                // negative mean stress and monotonic increase
                isNegativeMeanStressFirstPeak = true;
                firstRfcStressIndex = 2;
                // With only three points and a falling start, the loop stops here and those three
                // points stay uncounted.
                if (length == 3)
                {
                    break;
                }
            }
            ////////////////////////////////////////////////////////////////////////
            //////////  END START CLASSIFICATION ///////////////////////////////////
            ////////////////////////////////////////////////////////////////////////

            double s1 = localPeaksAndValleys[firstRfcStressIndex];
            int i1L = firstRfcStressIndex - 1;

            double RangeS4LShort = s1 - localPeaksAndValleys[i1L];
            int i2M = -1;
            int i3M = firstRfcStressIndex + 1;

            // The search runs only when points exist beyond the candidate's next valley. Otherwise
            // i3M stays at the valley right after s1.
            if (length > 4 || (length == 4 && !isNegativeMeanStressFirstPeak))
            {
                /////  FIND i2m  //////
                for (int index = firstRfcStressIndex + 2; index < length; index += 2)
                {
                    // i2M is the first later peak (every second index) that is higher than s1. It
                    // stays -1 when no such peak exists.
                    if (s1 < localPeaksAndValleys[index])
                    {
                        i2M = index;
                        break;
                    }
                }

                int searchEndIndex = i2M;
                if (i2M == -1)
                {
                    // When no higher peak is found, the valley search runs to the end of the list.
                    if (localPeaksAndValleys[length - 1] > localPeaksAndValleys[length - 2])
                    {
                        searchEndIndex = length - 1;
                    }
                    else
                    {
                        searchEndIndex = length;
                    }
                }

                /////  FIND i3M  //////

                double maximum = localPeaksAndValleys[i3M];
                // Despite its name, maximum holds the lowest valley seen, so i3M ends at the
                // deepest valley before i2M.
                for (int index = i3M + 2; index < searchEndIndex; index += 2)
                {
                    if (maximum > localPeaksAndValleys[index])
                    {
                        i3M = index;
                        maximum = localPeaksAndValleys[index];
                    }
                }
            }
            double RangeS4USign = s1 - localPeaksAndValleys[i3M];

            // Example with points [0, 5, 2, 6, 1]: s1 = 5, left range 5, i2M = 3, i3M = 2, right
            // range 3. The else branch records (2, 5), leaving [0, 6, 1]. The next pass has left
            // range 6 and right range 5, so it records (1, 6), leaving [0].
            if (RangeS4LShort <= RangeS4USign)
            {
                asymmetricRainFlowCycles.Add((localPeaksAndValleys[i1L], s1));
                asymmetricRainFlowCycleIndices.Add((localPeaksAndValleysIndex[i1L], localPeaksAndValleysIndex[firstRfcStressIndex]));

                localPeaksAndValleys.RemoveRange(i1L, 2);
                localPeaksAndValleysIndex.RemoveRange(i1L, 2);
            }
            else
            {
                asymmetricRainFlowCycles.Add((localPeaksAndValleys[i3M], s1));
                // Here the index pair is (peak, valley), while the first branch stores (valley,
                // peak).
                asymmetricRainFlowCycleIndices.Add((localPeaksAndValleysIndex[firstRfcStressIndex], localPeaksAndValleysIndex[i3M]));
                localPeaksAndValleys.RemoveRange(firstRfcStressIndex, 2);
                localPeaksAndValleysIndex.RemoveRange(firstRfcStressIndex, 2);

                // When the chosen valley lay beyond the first valley, its index has shifted down
                // by two. It is then removed together with the peak before it, which keeps the
                // list alternating.
                if (i3M - firstRfcStressIndex > 2)
                {
                    i3M -= 2;
                    localPeaksAndValleys.RemoveRange(i3M - 1, 2);
                    localPeaksAndValleysIndex.RemoveRange(i3M - 1, 2);
                }
            }
            length = localPeaksAndValleys.Count;
        }

        // The return value holds only this call's pairs, while CycleIndices accumulates across
        // calls.
        CycleIndices.AddRange(asymmetricRainFlowCycleIndices);
        UpdateCycles(asymmetricRainFlowCycles);
        return asymmetricRainFlowCycleIndices;
    }

    public void CountFinal(ResidualStrategy halfCycleStrategy = ResidualStrategy.ResiudalHistoryFirst)
    {

    }

    public IRfcStack<(int, double)> Residual { get => throw new NotImplementedException("TopLevelUpCycleCounting.Residual"); }
    public List<IRfcStack<ITurningPointAssociatedStresses>> ResidualAssociated { get => throw new NotImplementedException("TopLevelUpCycleCounting.ResidualAssociated"); }

    private void UpdateCycles(List<(double, double)> asymmetricRainFlowCycles)
    {
        foreach (var range in asymmetricRainFlowCycles)
        {
            double min = range.Item1;
            double max = range.Item2;
            // Each pair counts as one full cycle. Its range is taken as an absolute value, so the
            // order inside the pair does not matter.
            Cycles.Add((1.0, Math.Abs(max - min)));
        }
    }
}
