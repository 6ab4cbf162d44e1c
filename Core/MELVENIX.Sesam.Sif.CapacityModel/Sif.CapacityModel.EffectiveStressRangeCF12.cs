/*
 * Computes fatigue damage for a plate hot spot from rainflow cycles. Each cycle range is turned
 * into an effective stress range through HotSpotStressComputerFactory, and the cycles are then
 * passed to the shared damage helper. The equivalent-stress method fixed at construction decides
 * which rainflow series of each listed result point are used and how many damage entries each
 * point yields. Gamma is fixed in the constructor and applies to every cycle.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using ResultPointNo = int;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public class EffectiveStressRangeCF12 : IEffectiveStressRange
{
    /// <summary>
    /// Indices into the outer rainflow list, taken in the order damage entries are produced.
    /// </summary>
    private readonly List<int> _internalResultPointIndex;
    /// <summary>
    /// Already includes the 1.12 factor when WithAlphaScaling was chosen.
    /// </summary>
    private double Gamma { get; }
    private readonly SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod _equivalentStressMethod;

    /// <summary>
    /// Defaults to Direct, so gamma is used unscaled.
    /// </summary>
    public EffectiveStressRangeCF12(List<int> internalResultPointIndex, double gamma,
                                     SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod equivalentStressMethod)
        : this(internalResultPointIndex, SesamFatigueHotSpotEffectiveStressMethodS4341.Direct, gamma, equivalentStressMethod)
    {
    }

    public EffectiveStressRangeCF12(List<int> internalResultPointIndex,
                                     SesamFatigueHotSpotEffectiveStressMethodS4341 method,
                                     double gamma,
                                     SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod equivalentStressMethod)
    {
        // Example: gamma 1.0 with WithAlphaScaling stores 1.12; with Direct it stays 1.0.
        Gamma = method == SesamFatigueHotSpotEffectiveStressMethodS4341.WithAlphaScaling ? 1.12 * gamma : gamma;
        _internalResultPointIndex = internalResultPointIndex;
        _equivalentStressMethod = equivalentStressMethod;
    }

    public List<(ResultPointNo, double[])> ComputeDamage(
        string institution,
        string name,
        ISnCurveLibrary snCurveLibrary,
        double thicknessCorrectionFactor,
        ITimeStepInformation hotSpotTimeStepInformation,
        List<List<IRainflowCycleCount>> rainflowCycleCounts)
    {
        // The S-N curve is looked up once and shared by all result points.
        var snCurveSpec = snCurveLibrary.GetSnCurveSpecification(institution, name);
        var damageList = new List<(ResultPointNo, double[])>();
        // Numbers the damage entries sequentially across all result points, so it is an output
        // position, not the result-point index. For example, PartialSSQ with three points yields
        // entries 0 to 5.
        var counter = 0;

        foreach (var resultPointIndex in _internalResultPointIndex)
        {            
            // CycleCoupled yields one entry per point from series 0. PartialSSQ also takes this
            // branch and then adds a second entry further down.
            if (_equivalentStressMethod == SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.CycleCoupled ||
                _equivalentStressMethod == SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.PartialSSQ)
            {
                damageList.Add(ComputeAndAddDamageEfficientStressRange(snCurveSpec, hotSpotTimeStepInformation, rainflowCycleCounts[resultPointIndex][0], counter++, thicknessCorrectionFactor));
            }

            // Only BasicShear enters here; it uses the same series 0 but the three-component
            // stress.
            if (_equivalentStressMethod == SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.BasicShear &&
                _equivalentStressMethod != SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.PartialSSQ)
            {
                damageList.Add(ComputeAndAddDamageEfficientStressRangeBasicShear(snCurveSpec, hotSpotTimeStepInformation, rainflowCycleCounts[resultPointIndex][0], counter++, thicknessCorrectionFactor));
            }

            // This is the second PartialSSQ entry: the basic-shear stress on series 1, so each
            // inner list must hold at least two series for this method. Any method not handled by
            // these branches produces no entries.
            if (_equivalentStressMethod == SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod.PartialSSQ)
            {
                damageList.Add(ComputeAndAddDamageEfficientStressRangeBasicShear(snCurveSpec, hotSpotTimeStepInformation, rainflowCycleCounts[resultPointIndex][1], counter++, thicknessCorrectionFactor));
            }
        }
        return damageList;
    }

    private (ResultPointNo, double[]) ComputeAndAddDamageEfficientStressRange(
        ISnCurveSpecification snCurveSpec,
        ITimeStepInformation hotSpotTimeStepInformation,
        IRainflowCycleCount rainflowCycleCount,
        int resultPointNumber,
        double thicknessCorrectionFactor)
    {
        // Associated range 0 is read as τ_parallel and indexed by cycle position, so it must hold
        // at least as many values as there are cycles.
        var tauParallelRanges = rainflowCycleCount.AssociatedRanges[0];
        var counter = 0;
        var cycles = new List<(double, double)>();

        foreach (var (meanStress, rangeStress) in rainflowCycleCount.Cycles)
        {
            var stress = ComputeTheEfficientHotSpotStress(rangeStress, tauParallelRanges[counter]);
            cycles.Add((meanStress, stress.EffectiveStressRange));
            counter++;
        }
        // Only the effective range replaces the cycle range; the mean stress passes through
        // unchanged, and the thickness correction factor goes to the helper as given.
        return FatigueCheckPointHotSpotDamageComputerHelper.ComputeAndAddDamage(snCurveSpec, hotSpotTimeStepInformation, cycles, resultPointNumber, thicknessCorrectionFactor);
    }

    private IHotSpotStress ComputeTheEfficientHotSpotStress(double normalStressRange, double tauParallelRange)
    {
        return HotSpotStressComputerFactory.Create(Gamma, normalStressRange, tauParallelRange);
    }

    private (ResultPointNo, double[]) ComputeAndAddDamageEfficientStressRangeBasicShear(
        ISnCurveSpecification snCurveSpec,
        ITimeStepInformation hotSpotTimeStepInformation,
        IRainflowCycleCount rainflowCycleCount,
        int resultPointNumber,
        double thicknessCorrectionFactor)
    {
        // Both associated series are indexed by cycle position, so each needs at least one value
        // per cycle.
        var associatedRanges = rainflowCycleCount.AssociatedRanges;
        var tauParallelRanges = associatedRanges[0];
        var sigmaNormalRanges = associatedRanges[1];
        var counter = 0;
        var cycles = new List<(double, double)>();

        foreach (var (meanStress, rangeStress) in rainflowCycleCount.Cycles)
        {
            // Arguments are passed positionally: the two associated ranges go in first and the
            // cycle range follows as the last parameter, then are reordered for the factory call below.
            var stress = ComputeTheEfficientHotSpotStressBasicShear(tauParallelRanges[counter], sigmaNormalRanges[counter], rangeStress);
            cycles.Add((meanStress, stress.EffectiveStressRange));
            counter++;
        }
        return FatigueCheckPointHotSpotDamageComputerHelper.ComputeAndAddDamage(snCurveSpec, hotSpotTimeStepInformation, cycles, resultPointNumber, thicknessCorrectionFactor);
    }

    private IHotSpotStress ComputeTheEfficientHotSpotStressBasicShear(double tauParallelRange, double sigmaNormalRange, double sigmaParallelRange)
    {
        // Uses the same Gamma as the single-shear path.
        return HotSpotStressComputerFactory.Create(Gamma, sigmaNormalRange, sigmaParallelRange, tauParallelRange);
    }
}
