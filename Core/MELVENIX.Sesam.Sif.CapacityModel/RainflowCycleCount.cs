/*
 * Counts rainflow cycles in a load history and exposes them as (count, range) pairs. The first
 * constructor compresses a raw series to peaks and valleys and runs RainflowCycleCounting. The
 * second takes one stress component from hot-spot results, compresses it, and runs either a
 * 4-point counter from a factory or RainflowCycleCounting. RainflowCycleCounting keeps a stack of
 * turning points and removes closed cycles as points arrive. It then replays the fixed start of
 * the stack to close residual ranges, and each range it returns becomes one cycle with count 1.0.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public class RainflowCycleCount : IRainflowCycleCount
{
    /// <summary>Counting methods the factories name: 0 = 3-point (ASTM), 1 = 4-point.</summary>
    public const int Method3Point = 0, Method4Point = 1;

    #region Core
    public RainflowCycleCount(List<double> timeSeries, bool addFirstPoint = false, bool ignoreTheResidual = false)
    {
        // addFirstPoint goes to the compression step, while ignoreTheResidual skips the residual
        // pass in RainflowCycleCounting.
        IPeakAndValleyData peakAndValleyData = PeakAndValleyCompression.ComputeEflib(timeSeries, addFirstPoint);
        IRainflowRanges rainflowRangeAndIndices = RainflowCycleCounting(peakAndValleyData, ignoreTheResidual);

        this.NumberOfCycles = rainflowRangeAndIndices.NumberOfRanges;
        this.PeakAndValleyInformation = rainflowRangeAndIndices.PeakAndValleyInformation;
        this.Cycles = GetCyclesFromRange(rainflowRangeAndIndices.Ranges);
        this.CycleIndices = rainflowRangeAndIndices.RangesIndex;
        // AssociatedRanges is filled only in this constructor, and only as an empty list.
        this.AssociatedRanges = [];
    }

    /// <param name="halfCycleStrategy">How end-of-series residual half-cycles are classified.</param>
    public RainflowCycleCount(CoreDefinitions.RdstressCompRef targetStressComponent, List<HotSpotFinalResult> hotSpotFinalResults, int method,
        ResidualStrategy halfCycleStrategy = ResidualStrategy.AstmHalfCycle)
    {
        // Only these five components are accepted; any other throws before any counting starts.
        if (targetStressComponent == CoreDefinitions.RdstressCompRef.RXX ||
            targetStressComponent == CoreDefinitions.RdstressCompRef.RYY ||
            targetStressComponent == CoreDefinitions.RdstressCompRef.RXY ||
            targetStressComponent == CoreDefinitions.RdstressCompRef.RBXBYBZ ||
            targetStressComponent == CoreDefinitions.RdstressCompRef.RPRIN1PRIN2)
        {
            // 2D or Principal Stresses
            if (method == 1)
            {
                // 4-point rainflow cycle counting
                IRainflowCycleCounter counter = RainFlowCycleCountingBy4PointFactory.CreateCounter();
                // Only method 1 reaches this 4-point counter; 0 and every other value take the
                // else branch.
                counter.Count(PeakAndValleyCompression.Compute(targetStressComponent, hotSpotFinalResults));
                // CountFinal runs after Count so that leftover half-cycles are classified by
                // halfCycleStrategy. The strategy is not used on the other branch.
                counter.CountFinal(halfCycleStrategy);
                // If the counter is not also an IRainflowCycleCount, NumberOfCycles stays 0 and
                // the other three properties become null.
                IRainflowCycleCount? peakAndValleyData = counter as IRainflowCycleCount;
                if (peakAndValleyData is not null)
                {
                    this.NumberOfCycles = peakAndValleyData.NumberOfCycles;
                }
                this.PeakAndValleyInformation = peakAndValleyData?.PeakAndValleyInformation;
                this.Cycles = peakAndValleyData?.Cycles;
                this.CycleIndices = peakAndValleyData?.CycleIndices;
            }
            else
            {
                // Delphi rainflow cycle counting
                IRainflowRanges rainflowRangeAndIndices = RainflowCycleCounting(PeakAndValleyCompression.Compute(targetStressComponent, hotSpotFinalResults), ignoreTheResidual: false);
                // This branch always includes the residual pass.
                this.PeakAndValleyInformation = rainflowRangeAndIndices.PeakAndValleyInformation;
                this.NumberOfCycles = rainflowRangeAndIndices.NumberOfRanges;
                this.Cycles = GetCyclesFromRange(rainflowRangeAndIndices.Ranges);
                this.CycleIndices = rainflowRangeAndIndices.RangesIndex;
            }
        }
        else
        {
            throw new ApplicationException("RainflowCycleCount -- Unknown target stress component: " + targetStressComponent.ToString());
        }
    }

    public static IRainflowRanges RainflowCycleCounting(IPeakAndValleyData peakAndValleyData, bool ignoreTheResidual)
    {
        List<double> rainFlowRange = [];

        // An empty compression yields no ranges.
        if (peakAndValleyData.PeakAndValleyInformation.NumberOfPeaksAndValleys > 0)
        {
            // e is the stack of pending turning points and n the index of its top. m is the index
            // below which points are fixed as the residual start. sign is +1 when the newest step
            // should rise and -1 when it should fall.
            List<double> e = [];
            List<double> x = peakAndValleyData.PeaksAndValleys;
            int j = x.Count - 1;
            int n = 1;
            int nmark = -1;
            int m = 0;
            int i = 0;
            bool reachedEnd = false;

            e.Add(x[0]);
            // This skips leading points equal to x[0] by overwriting e[1] until it differs from
            // e[0]. If all points are equal, reachedEnd is set and no ranges are produced.
            do
            {
                if (e.Count == 2)
                {
                    e[1] = x[i];
                }
                else
                {
                    e.Add(x[i]);
                }
                if (i == j)
                {
                    reachedEnd = true;
                    break;
                }
                i++;
            }
            while (e[0] == e[1]);

            if (!reachedEnd)
            {
                double sign = 1.0;
                if (e[0] > e[1])
                {
                    sign = -1.0;
                }

                // Closed cycles of the series
                while (true)
                {
                    // i is the next unread point; the loop ends once the last one (j) is read.
                    if (i > j)
                    {
                        break;
                    }
                    double temp = x[i];
                    i++;
                    n++;
                    // Turning points alternate, so each new point flips the expected direction.
                    sign = -sign;
                    if (n < e.Count)
                    {
                        e[n] = temp;
                    }
                    else
                    {
                        e.Add(temp);
                    }

                    while (n >= m + 1)
                    {
                        // x1 is the newest range in the expected direction. When x1 <= 0, the
                        // point continues the previous step instead of reversing it, so it
                        // replaces the point below and the flip is undone.
                        double x1 = sign * (e[n] - e[n - 1]);
                        if (x1 <= 0.0)
                        {
                            n--;
                            e[n] = e[n + 1];
                            sign = -sign;
                            continue;
                        }
                        if (n < m + 2)
                        {
                            break;
                        }
                        double x0 = sign * (e[n - 2] - e[n - 1]);
                        if (x1 < x0 || (x1 == x0 && m == n - 2))
                        {
                            break;
                        }
                        // Having passed the test above, x1 >= x0. When the range x0 starts at
                        // e[m], that point is kept for the residual by advancing m; otherwise x0
                        // is counted as a closed cycle.
                        if ((x1 > x0 && m == n - 2) || !(x1 >= x0 && m != n - 2))
                        {
                            m++;
                            break;
                        }
                        // This removes the two points of the closed range and moves the top down.
                        // For the series 0, 5, 1, 4, 2, 6, the arrival of 6 closes range 2
                        // (between 4 and 2) and then range 4 (between 5 and 1), leaving the stack
                        // 0, 6.
                        rainFlowRange.Add(x0);
                        n -= 2;
                        e[n] = e[n + 2];
                    }
                }

                // Residual
                while (!ignoreTheResidual)
                {
                    // The residual pass replays e[0] through e[m] after the stack, as if the
                    // history repeated, and counts any range not smaller than the one before it,
                    // with no m guard. In the example, replaying 0 after 0, 6 closes range 6, so
                    // the ranges are 2, 4 and 6.
                    nmark++;
                    if (nmark > m)
                    {
                        break;
                    }
                    n++;
                    sign = -sign;
                    if (n < e.Count)
                    {
                        e[n] = e[nmark];
                    }
                    else
                    {
                        e.Add(e[nmark]);
                    }

                    while (n >= m + 1)
                    {
                        double x1 = sign * (e[n] - e[n - 1]);
                        if (x1 <= 0.0)
                        {
                            n--;
                            e[n] = e[n + 1];
                            sign = -sign;
                            continue;
                        }
                        if (n < m + 2)
                        {
                            break;
                        }
                        double x0 = sign * (e[n - 2] - e[n - 1]);
                        if (x1 < x0)
                        {
                            break;
                        }
                        rainFlowRange.Add(x0);
                        n -= 2;
                        e[n] = e[n + 2];
                    }
                }
            }
        }

        // Only the ranges carry data: an empty index list and an empty sorted map are passed along
        // with the input's peak-and-valley information.
        return RainflowRangesFactory.Create(rainFlowRange, new List<(int, int)>(), new SortedDictionary<int, int>(), peakAndValleyData.PeakAndValleyInformation);
    }

    #endregion Core

    #region Supporting Properties

    public IPeakAndValleyInformation? PeakAndValleyInformation { get; }

    public int NumberOfCycles { get; }

    public List<(double, double)> Cycles { get; set; }

    public List<(int, int)> CycleIndices { get; }

    public List<List<double>> AssociatedRanges { get; }

    /// <summary>
    /// Each range becomes one entry with count 1.0, residual ranges included, so this path never
    /// produces half counts.
    /// </summary>
    private List<(double count, double range)> GetCyclesFromRange(List<double> ranges)
    {
        List<(double count, double range)> list = [];
        foreach (double range in ranges)
        {
            list.Add((1.0, range));
        }
        return list;
    }

    #endregion Supporting Properties
}
