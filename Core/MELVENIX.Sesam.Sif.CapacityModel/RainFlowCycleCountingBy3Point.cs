using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Implements the three point cycle count method used in earlier Wohler calculations
/// </summary>
public class RainFlowCycleCountingBy3Point : IRainflowCycleCount
{
    // Stack of unpaired peaks and valleys represented as tuples: ( index of the turning point in the complete time series, value of the ponit)
    protected readonly IRfcStack<(int, double)> UnPairedTurningPoints;
    /// <summary>
    /// Set only for the Socie method; it stays null for Astme, so code that uses it must only be
    /// reached on the Socie path.
    /// </summary>
    protected readonly IRfcStack<(int, double)>? StartingPoints;

    public RainFlowCycleCountingBy3Point(List<double> timeSeries, bool ignoreTheResidual,
        RainFlowCycleCountingBy3PointMethod rainFlowCycleCountingBy3PointMethod = RainFlowCycleCountingBy3PointMethod.Socie)
    {
        // x-value later named 'index' is a transformed index. Each index (=x-value) represents the position of the value in the timeseries/y-value list. 
        // Item at index 0 has up to 3 counterparts in the future values of the time series (Socie). 
        // Item at index 1 has max 2 counterparts in the future values of the time series.
        // Item at index 2 to the end have one or none counterpart in the future valus of the time series.
        //
        // We want the y-value later named 'peak or valley position value' that is part of the cycle figure. A cycle is defined by at least two peak or valley position  values.
        // We want the x-value later referred to  as 'peaks and valleys index' that defines the counting range of the cycle figure. A counting range is defined by 
        // at least two peaks and two valleys position values defining the indices (all the x-values from the peak/valley position to the next peak/valley position-1).
        //
        // Example the timeseries 1, -1, 2, -2 is represented by its indices list 0,1,2,3 and its corresponding y-value list 1,-1,2,-2.
        // The peak and valley value list is 1,-1,2,-2. The peak and valley index list is 0,1,2,3.
        // The cycle figure includes 2 cycles (1, -1), (2, -2) and is defined by the peaks and valleys (1, -1, 2).
        // The counting ranges is the x-value list (0, 1, 2)
        List<int> indices = Enumerable.ToList(Enumerable.Range(0, timeSeries.Count));
        UnPairedTurningPoints = new RfcStack<(int, double)>();
        // Each entry is (cycle weight, range): 1.0 for a full cycle and 0.5 for a half cycle.
        Cycles = new(); // range and mean e.g. sigma_range and R ratio in the Wohler/Socie case
        CycleIndices = new(); // indices of the turning points that define the cycle range. These indices defines
                              // where the response history is cut into bits (the response under the plot of a cycle)
        switch (rainFlowCycleCountingBy3PointMethod)
        {
            case RainFlowCycleCountingBy3PointMethod.Socie:
                // Socie method
                StartingPoints = new RfcStack<(int, double)>();
                // The first sample is always kept as a turning point, so the start of the history
                // can anchor a residual cycle.
                var peakAndValleyCompressionSocie = PeakAndValleyCompression.ComputePeaksAndValleys(timeSeries, indices, addFirstPoint: true);
                PeakAndValleyInformation = peakAndValleyCompressionSocie.PeakAndValleyInformation;
                CountSocie(peakAndValleyCompressionSocie, ignoreTheResidual);
                break;
            case RainFlowCycleCountingBy3PointMethod.Astme:
                var peakAndValleyCompressionAstme = PeakAndValleyCompression.ComputePeaksAndValleys(timeSeries, indices, addFirstPoint: true);
                PeakAndValleyInformation = peakAndValleyCompressionAstme.PeakAndValleyInformation;
                CountAstme(peakAndValleyCompressionAstme, ignoreTheResidual);
                break;
        }
    }

    public IPeakAndValleyInformation? PeakAndValleyInformation { get; } // See the comment at the top of the constructor for explanation

    /// <summary>
    /// Counts entries rather than weighted cycles, so two half cycles count as 2.
    /// </summary>
    public int NumberOfCycles => Cycles.Count;
    public List<(double, double)> Cycles { get; }
    public List<(int, int)> CycleIndices { get; }

    public List<List<double>> AssociatedRanges
    {
        get => throw new NotImplementedException("RainFlowCycleCountingBy3Point.AssociatedRanges");
    }

    /// <summary>
    /// Full cycles are added first, then the residue is either dropped or turned into half cycles.
    /// </summary>
    private void CountAstme(IPeakAndValleyData peakAndValleyData, bool ignoreTheResidual)
    {
        List<(int, int)> indices = new List<(int, int)>();
        List<(double, double, double)> cycles = new();
        Count3PointAstme(peakAndValleyData, indices, cycles);
        CycleIndices.AddRange(indices);
        UpdateCyclesAstme(cycles);
        // the unpaired peaks and valleys are discharged into the history if they aren't the residuals
        if (ignoreTheResidual)
        {
            UnPairedTurningPoints.Clear();
        }
        else
        {
            Residual3PointAstme();
        }
    }

    /// <summary>
    /// Stack-based 3-point rule: the most recent range is counted once it is not larger than the
    /// range before it.
    /// </summary>
    private void Count3PointAstme(IPeakAndValleyData peakAndValleyData,
        List<(int, int)> asymmetricRainFlowCycleIndices, List<(double, double, double)> asymmetricRainFlowCycles)
    {
        (int, double) firstTurningPoint = (peakAndValleyData.PeaksAndValleysIndex[0], peakAndValleyData.PeaksAndValleys[0]);

        for (int i = 0; i < peakAndValleyData.PeaksAndValleys.Count; i++)
        {
            UnPairedTurningPoints.Push((peakAndValleyData.PeaksAndValleysIndex[i], peakAndValleyData.PeaksAndValleys[i]));
            while (UnPairedTurningPoints.Count() > 2)
            {
                // Extracts last three turning points (S, Y[i], X)
                UnPairedTurningPoints.PeekThree(out (int, double) thirdTurningPoint,
                    out (int,double) secondTurningPoint,
                    out (int,double) oldestTurningPoint);

                double nearRange = Math.Abs(thirdTurningPoint.Item2 - secondTurningPoint.Item2);

                // This is the granted case, to do the counting.
                // The range (S-X) is considered as secondaryRange (it may behave as a misleading range that is overlapped by the nearRange)
                double secondaryRange = Math.Abs(secondTurningPoint.Item2 - oldestTurningPoint.Item2);

                // The newest range is larger than the one before it, so nothing closes yet; wait
                // for more turning points.
                if (secondaryRange < nearRange)
                {
                    break;
                }

                // Count: In the Astme method the first point is always argued as outermost start point, but the
                // second point of a count may assumed to be much later in time due to the preceeding middle range peak/valleys.
                asymmetricRainFlowCycleIndices.Add(new(thirdTurningPoint.Item1, secondTurningPoint.Item1)); 

                // A range that does not touch the history start is a full cycle and its two points
                // are removed; one that starts at the history start counts as a half cycle and
                // only the start point is dropped.
                if (firstTurningPoint.Item1 != thirdTurningPoint.Item1)
                {
                    // The third tuple item carries the weight; UpdateCyclesAstme writes it as the
                    // first item of Cycles.
                    asymmetricRainFlowCycles.Add((thirdTurningPoint.Item2, secondTurningPoint.Item2, 1.0));
                    UnPairedTurningPoints.Pop();
                }
                else
                {
                    // Here, the oldest turning point in the timeseries becomes the residual first point.
                    asymmetricRainFlowCycles.Add((thirdTurningPoint.Item2, secondTurningPoint.Item2, 0.5));
                    // thirdTurningPoint is now the oldest turning point in the timeseries, THE starting point after the foregoing residuals and necessary update for matching the 
                    // upcomming turning point to the following count
                    firstTurningPoint = new(secondTurningPoint.Item1, secondTurningPoint.Item2);
                    UnPairedTurningPoints.PopFirst(); // The 3 point method, pop first
                    break;
                }
            }
        }
    }

    private void Residual3PointAstme()
    {
        var residuals = UnPairedTurningPoints.ToList();
        List<(int, int)> indices = new List<(int, int)>();

        // Each pair of neighbouring residual points becomes a half cycle; for residue 0, 3, -2
        // this adds (0.5, 3) and (0.5, 5).
        for (int j = 0; j < residuals.Count - 1; j++)
        {
            Cycles.Add((.5, Math.Abs(residuals[j].Item2 - residuals[j + 1].Item2)));
            indices.Add(new(residuals[j].Item1, residuals[j + 1].Item1));
        }

        CycleIndices.AddRange(indices);
        UnPairedTurningPoints.Clear();
    }

    private void UpdateCyclesAstme(
        List<(double, double, double)> asymmetricRainFlowCycles)
    {
        foreach ((double source, double destination, double mean) in asymmetricRainFlowCycles)
        {
            // Stores (weight, range) and drops the sign of the range.
            Cycles.Add((mean, Math.Abs(destination - source)));
        }
    }

    //=================================================CountSocie=====================================================================//
    
    private void CountSocie(IPeakAndValleyData peakAndValleyData,
        bool ignoreTheResidual)
    {
        // Collect all counting range indices
        List<(int, int)> cycleIndices = new List<(int, int)>();
        List<(double, double)> cycles = new List<(double, double)>();
        Count3PointSocie(peakAndValleyData, cycleIndices, cycles);
        CycleIndices.AddRange(cycleIndices);
        UpdateCycles(cycles);
        // the unpaired peaks and valleys are discharged into the history if they aren't the residuals
        if (ignoreTheResidual)
        {
            UnPairedTurningPoints.Clear();
        }
        else
        {
            Residual3PointSocie();
        }
    }

    private void Count3PointSocie(IPeakAndValleyData peakAndValleyData, List<(int, int)> cycleIndices, List<(double, double)> cycles)
    {
        // With two or fewer turning points no cycle can form, and StartingPoints stays empty.
        if (peakAndValleyData.PeaksAndValleys.Count > 2)
        {
            (int, double) firstTurningPoint = (peakAndValleyData.PeaksAndValleysIndex[0], peakAndValleyData.PeaksAndValleys[0]);
            for (int i = 0; i < peakAndValleyData.PeaksAndValleys.Count; i++)
            {
                UnPairedTurningPoints.Push((peakAndValleyData.PeaksAndValleysIndex[i],
                    peakAndValleyData.PeaksAndValleys[i]));
                while (UnPairedTurningPoints.Count() > 2)
                {
                    // Extracts last three turning points (S, Y[i], X)
                    UnPairedTurningPoints.PeekThree(out (int, double) thirdTurningPoint,
                        out (int, double) secondTurningPoint,
                        out (int, double) oldestTurningPoint);

                    double currentRange =
                        Math.Abs(thirdTurningPoint.Item2 - secondTurningPoint.Item2);
                    double nextRange =
                        Math.Abs(secondTurningPoint.Item2 - oldestTurningPoint.Item2);
                    // Same closure rule as the Astme count: wait while the newest range is larger.
                    if (nextRange < currentRange)
                    {
                        break;
                    }

                    if (firstTurningPoint.Item1 != thirdTurningPoint.Item1)
                    {
                        // Collect one cycle
                        cycles.Add((thirdTurningPoint.Item2, secondTurningPoint.Item2));
                        cycleIndices.Add(new(thirdTurningPoint.Item1, secondTurningPoint.Item1));
                        // Remove unpaired peak and valley data from the stack
                        UnPairedTurningPoints.Pop();
                    }
                    else
                    {
                        // Here nextRange is already known to be at least currentRange, so this
                        // break is taken only when the two are equal; a range at the start that
                        // equals the newer one stays in the stack.
                        if (nextRange <= currentRange)
                        {
                            break;
                        }

                        firstTurningPoint = new(secondTurningPoint.Item1, secondTurningPoint.Item2);
                        UnPairedTurningPoints.PeekFirst(out (int, double) edgeTurningP);
                        // Keep the starting points in order to later use them when counting the
                        // residuals in order to form the residual cycles
                        StartingPoints.Push((edgeTurningP.Item1, edgeTurningP.Item2));
                        // Remove unpaired peak and valley data from the stack
                        UnPairedTurningPoints.PopFirst();
                        break;
                    }
                }
            }

            // The point left at the bottom of the stack is also kept as the last starting point.
            if (UnPairedTurningPoints.Any())
            {
                UnPairedTurningPoints.PeekFirst(out (int, double) edgeTurningP);
                StartingPoints.Push((edgeTurningP.Item1, edgeTurningP.Item2));
            }
        }
    }

    private void Residual3PointSocie()
    {
        // Cycles form here only from re-appended starting points; with two or fewer residual
        // points nothing is counted and the stack is just cleared.
        if (UnPairedTurningPoints.Count() > 2)
        {
            // Collect all counting range indices
            List<(int, int)> cycleIndices = new List<(int, int)>();

            // Process the remaining unpaired peak-valley values left at the stack
            while (UnPairedTurningPoints.Count() > 2)
            {
                // Without this check the loop would never end once all starting points are used
                // while more than two points remain.
                if (!StartingPoints.Any())
                {
                    break;
                }

                // Residuals are processed in the same order they have been registered in the process of
                // identification of cycles. As such,
                // the residual starting points are selected from the starting points stack.
                StartingPoints.PeekFirst(out (int, double) edgeTurningPoint);
                UnPairedTurningPoints.Push((edgeTurningPoint.Item1, edgeTurningPoint.Item2));
                StartingPoints.PopFirst();

                while (UnPairedTurningPoints.Count() > 2)
                {
                    // Extracts last three turning points (S, Y[i], X)
                    UnPairedTurningPoints.PeekThree(out (int, double) thirdTurningPoint,
                        out (int, double) secondTurningPoint,
                        out (int, double) firstTurningPoint);

                    // Mid point relative to the nearest peaks and valleys
                    // Back point relative to the two contiguous peaks and valleys
                    if ((thirdTurningPoint.Item2 > secondTurningPoint.Item2 &&
                         firstTurningPoint.Item2 > secondTurningPoint.Item2) ||
                        (thirdTurningPoint.Item2 < secondTurningPoint.Item2 &&
                         firstTurningPoint.Item2 < secondTurningPoint.Item2))
                    {
                        double currentRange = Math.Abs(thirdTurningPoint.Item2 - secondTurningPoint.Item2);
                        double nextRange = Math.Abs(secondTurningPoint.Item2 - firstTurningPoint.Item2);

                        if (nextRange < currentRange)
                        {
                            break;
                        }

                        // Cycles closed from the residue count as full cycles with weight 1.0, not
                        // as half cycles.
                        Cycles.Add((1.0, Math.Abs(thirdTurningPoint.Item2 -
                                                  secondTurningPoint.Item2)));
                        cycleIndices.Add(new(thirdTurningPoint.Item1, secondTurningPoint.Item1));
                        UnPairedTurningPoints.Pop();
                    }
                    else
                    {
                        // Removes the non-extremum middle point so that its two neighbours become
                        // adjacent.
                        UnPairedTurningPoints.PopNextToLast();
                    }
                }
            }

            CycleIndices.AddRange(cycleIndices);
        }

        // To discharge the unpaired peaks and valleys once an residual cycle is obtained
        UnPairedTurningPoints.Clear();
    }

    private void UpdateCycles(
        List<(double, double)> cycles)
    {
        foreach ((double source, double destination) in cycles)
        {
            // Socie cycles are always full; a half weight appears only in the Astme path.
            Cycles.Add((1.0, Math.Abs(destination - source)));
        }
    }
    
    
    //==================================================Printing=========================================================================//
    
    // ReSharper disable once UnusedMember.Local
    private static void WriteResidual(
        IRfcStack<(int, double)> unPairedTurningPoints, StreamWriter streamWriter)
    {
        foreach ((_, double y) in unPairedTurningPoints.ToList())
        {
            streamWriter.Write(
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00000000E+00}", y).PadLeft(16));
            streamWriter.WriteLine();
        }
    }

    public enum RainFlowCycleCountingBy3PointMethod
    {
        Socie,
        Astme
    }
}
