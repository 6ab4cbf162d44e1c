using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Computes the shear-to-normal-stress range ratio for a result point,
/// either from a two-point (global min/max) stress range or from cycle data.
/// </summary>
public static class ShearNormalRatioComputer
{
    /// <summary>
    /// Acceptance threshold for the ratio; ComputeResult compares against a literal 0.150000000001
    /// instead of this constant, so a change here does not move the test.
    /// </summary>
    public const double Threshold = 0.15;

    public const double Epsilon = 1e-12;

    /// <summary>
    /// Ranges below this count as zero, which keeps division away from near-zero normal ranges.
    /// </summary>
    public const double ZeroRangeTolerance = 1e-12;

    /// <summary>
    /// Sigxx counter index used by S4341.
    /// </summary>
    public const int S4341SigxxCounterIndex = 2;

    /// <summary>
    /// Tauxy associated range index used by S4341 (single-direction).
    /// </summary>
    public const int S4341TauxyAssociatedRangeIndex = 1;

    /// <summary>
    /// Sigxx counter index used by CF12Plate (multi-direction).
    /// </summary>
    public const int CF12PlateMultiDirSigxxCounterIndex = 0;

    /// <summary>
    /// Tauxy associated range index used by CF12Plate (multi-direction).
    /// </summary>
    public const int CF12PlateMultiDirTauxyAssociatedRangeIndex = 0;

    /// <summary>
    /// Computes the global-range shear-to-normal-stress range ratio from two stress arrays.
    /// The ratio is the range of the shear stresses divided by the range of the normal stresses.
    /// </summary>
    public static ShearNormalRatioResult ComputeFromStressArrays(
        IReadOnlyList<double> normalStresses,
        IReadOnlyList<double> shearStresses)
    {
        // The arrays are paired by index, so a length mismatch is rejected before any element is
        // read.
        if (normalStresses.Count != shearStresses.Count)
        {
            throw new ArgumentException(
                $"ShearNormalRatioComputer.ComputeFromStressArrays: normalStresses.Count ({normalStresses.Count}) != " +
                $"shearStresses.Count ({shearStresses.Count}).");
        }

        // No samples means both ranges are zero, so the result is ratio 0 and accepted.
        if (normalStresses.Count == 0)
        {
            return new ShearNormalRatioResult(0.0, 0.0, 0.0, true);
        }

        // Single pass: compute min and max for each array while iterating
        double normalMin = normalStresses[0];
        double normalMax = normalStresses[0];
        double shearMin = shearStresses[0];
        double shearMax = shearStresses[0];

        // Starts at 1 because index 0 already seeded the minimums and maximums.
        for (int i = 1; i < normalStresses.Count; i++)
        {
            double normalValue = normalStresses[i];
            double shearValue = shearStresses[i];

            if (normalValue < normalMin) normalMin = normalValue;
            if (normalValue > normalMax) normalMax = normalValue;
            if (shearValue < shearMin) shearMin = shearValue;
            if (shearValue > shearMax) shearMax = shearValue;
        }

        // Ranges are max minus min over all samples, so they are never negative; for example
        // normal stresses -40 and 60 with shear stresses 2 and 12 give ranges 100 and 10, ratio
        // 0.1.
        double normalRange = normalMax - normalMin;
        double shearRange = shearMax - shearMin;

        return ComputeResult(shearRange, normalRange);
    }

    /// <summary>
    /// Computes the global-range ratio for every key of <paramref name="hotSpotFinalResults"/>,
    /// using SigXX as normal stress and TauXY as shear stress of each hot spot final result.
    /// </summary>
    public static SortedDictionary<int, ShearNormalRatioResult> ComputeGlobalRange(
        SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults)
    {
        var result = new SortedDictionary<int, ShearNormalRatioResult>();
        foreach (KeyValuePair<int, List<HotSpotFinalResult>> kv in hotSpotFinalResults)
        {
            int capacityCheckIndex = kv.Key;
            List<HotSpotFinalResult> finalResults = kv.Value;

            double[] normalStresses = new double[finalResults.Count];
            double[] shearStresses = new double[finalResults.Count];

            for (int index = 0; index < finalResults.Count; index++)
            {
                // Component order in ListA is taken as SigXX at index 0 and TauXY at index 2; a
                // different order would pair the wrong stresses.
                normalStresses[index] = finalResults[index].StressComponents.ListA[0]; // SigXX
                shearStresses[index] = finalResults[index].StressComponents.ListA[2];  // TauXY
            }

            result[capacityCheckIndex] = ComputeFromStressArrays(normalStresses, shearStresses);
        }

        return result;
    }

    /// <summary>
    /// Computes the ratio from cycle data: the result with the maximum ratio, over all
    /// stress cycles, of (shear range) / (normal range).
    /// <paramref name="normalStressRanges"/> and <paramref name="shearStressRanges"/> are
    /// parallel arrays where index i is the sigxx cycle range and the associated tauxy range.
    /// </summary>
    public static ShearNormalRatioResult ComputeFromCycleData(
        IReadOnlyList<double> normalStressRanges,
        IReadOnlyList<double> shearStressRanges)
    {
        // Ranges are paired by cycle index, so both lists must have the same length.
        if (normalStressRanges.Count != shearStressRanges.Count)
        {
            throw new ArgumentException(
                $"ShearNormalRatioComputer.ComputeFromCycleData: normalStressRanges.Count ({normalStressRanges.Count}) != " +
                $"shearStressRanges.Count ({shearStressRanges.Count}).");
        }

        if (normalStressRanges.Count == 0)
        {
            return new ShearNormalRatioResult(0.0, 0.0, 0.0, true);
        }

        // The first cycle seeds the maximum; the comparison is strict, so on a tie the earlier
        // cycle is kept.
        ShearNormalRatioResult maximum = ComputeResult(shearStressRanges[0], normalStressRanges[0]);

        for (int i = 1; i < normalStressRanges.Count; i++)
        {
            ShearNormalRatioResult candidate = ComputeResult(shearStressRanges[i], normalStressRanges[i]);

            // An infinite ratio (normal range zero, shear range not) beats every finite one, so
            // one such cycle makes the result rejected.
            if (candidate.Ratio > maximum.Ratio)
            {
                maximum = candidate;
            }
        }

        return maximum;
    }

    /// <summary>
    /// Computes the ratio from the cycles of the sigxx cycle count and the tauxy ranges
    /// selected via <paramref name="tauxyAssociatedRangeIndex"/>.
    /// </summary>
    public static ShearNormalRatioResult ComputeFromRainflowCycleCount(
        IRainflowCycleCount sigxxCycleCount,
        int tauxyAssociatedRangeIndex)
    {
        List<(double SigmaMin, double SigmaMax)> sigmaMinMaxList = sigxxCycleCount.Cycles;
        List<double> tauRangeList = sigxxCycleCount.AssociatedRanges[tauxyAssociatedRangeIndex];

        double[] normalRanges = new double[sigmaMinMaxList.Count];
        double[] shearRanges = new double[sigmaMinMaxList.Count];
        for (int i = 0; i < sigmaMinMaxList.Count; i++)
        {
            // SigmaMax of each cycle is used as the normal range for that cycle.
            normalRanges[i] = sigmaMinMaxList[i].SigmaMax;
            // The associated tauxy range list is indexed by cycle, so it must hold at least as
            // many entries as Cycles.
            shearRanges[i] = tauRangeList[i];
        }

        return ComputeFromCycleData(normalRanges, shearRanges);
    }

    /// <summary>
    /// Computes the per-cycle-count ratio for all result points, in result point key order,
    /// from the per-point rainflow cycle counts.
    /// </summary>
    public static SortedDictionary<int, ShearNormalRatioResult> ComputePerCycle(
        IEnumerable<int> resultPointKeys,
        List<List<IRainflowCycleCount>> rainflowCycleCounts,
        int sigxxCounterIndex,
        int tauxyAssociatedRangeIndex)
    {
        var result = new SortedDictionary<int, ShearNormalRatioResult>();

        // The outer list of rainflowCycleCounts is read by enumeration position, not by key, so it
        // must follow the order of resultPointKeys.
        int i = 0;
        foreach (int resultPointKey in resultPointKeys)
        {
            IRainflowCycleCount sigxxCycleCount = rainflowCycleCounts[i][sigxxCounterIndex];
            result[resultPointKey] = ComputeFromRainflowCycleCount(sigxxCycleCount, tauxyAssociatedRangeIndex);
            i++;
        }

        return result;
    }

    /// <summary>
    /// Computes a result from a shear range and a normal range (both non-negative).
    /// The ratio is shearRange / normalRange and is accepted when it is below the threshold.
    /// </summary>
    private static ShearNormalRatioResult ComputeResult(
        double shearRange,
        double normalRange)
    {
        // Both zero (within the zero-range tolerance): use ratio 0 and accept
        if (shearRange < ZeroRangeTolerance &&
            normalRange < ZeroRangeTolerance)
        {
            // With both ranges negligible, no shear effect exists, so the ratio is 0 and the
            // result is accepted.
            return new ShearNormalRatioResult(shearRange, normalRange, 0.0, true);
        }

        // Normal range is negligible while shear range is not
        if (normalRange < ZeroRangeTolerance)
        {
            // Dividing by a near-zero normal range would blow up, so the ratio is reported as
            // infinity and rejected.
            return new ShearNormalRatioResult(shearRange, normalRange, double.PositiveInfinity, false);
        }

        // Shear range is negligible while normal range is not
        if (shearRange < ZeroRangeTolerance)
        {
            return new ShearNormalRatioResult(shearRange, normalRange, 0.0, true);
        }

        // Reached only with both ranges at or above the tolerance, so the divisor is never zero.
        double ratio = shearRange / normalRange;

        // Compared against the threshold with a small tolerance
        bool isFullyAccepted = ratio < 0.150000000001;

        return new ShearNormalRatioResult(shearRange, normalRange, ratio, isFullyAccepted);
    }
}
