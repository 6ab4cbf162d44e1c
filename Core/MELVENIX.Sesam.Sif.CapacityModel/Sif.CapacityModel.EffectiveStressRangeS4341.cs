/*
 * Computes fillet-weld hot-spot damage from three rainflow series per result point. The first two
 * are evaluated directly on their cycle ranges. In the third, each cycle range is combined with an
 * associated τ_parallel range into an effective range. Each result point yields three damage
 * entries in that fixed order.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using ResultPointNo = int;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public class EffectiveStressRangeS4341 : IEffectiveStressRange
{
    private readonly List<int> _internalResultPointIndex;

    public SesamFatigueHotSpotEffectiveStressMethodS4341 Method { get; }

    private double Alpha { get; }

    public EffectiveStressRangeS4341(
        List<int> internalResultPointIndex,
        SesamFatigueHotSpotEffectiveStressMethodS4341 method,
        double alpha)
    {
        Method = method;
        Alpha = alpha;
        _internalResultPointIndex = internalResultPointIndex;
    }

    public List<(ResultPointNo, double[])> ComputeDamage(string institution, string name, ISnCurveLibrary snCurveLibrary,
        double thicknessCorrectionFactor,
        ITimeStepInformation hotSpotTimeStepInformation,
        List<List<IRainflowCycleCount>> rainflowCycleCounts)
    {
        var snCurveSpec = snCurveLibrary.GetSnCurveSpecification(institution, name);
        var damageList = new List<(ResultPointNo, double[])>();
        // For the two direct series, the factor passed to the helper is Alpha times the thickness
        // correction. For example, Alpha 1.0 and a correction of 1.1 give 1.1, or 1.232 with
        // WithAlphaScaling.
        var alpha = Alpha * thicknessCorrectionFactor;

        // Apply the 1.12 scaling factor when using the with-alpha-scaling method.
        if (Method == SesamFatigueHotSpotEffectiveStressMethodS4341.WithAlphaScaling)
        {
            alpha = alpha * 1.12;
        }

        // Sequential output position across all points, so n result points give entries 0 to 3n−1.
        var counter = 0;
        foreach (var resultPointIndex in _internalResultPointIndex)
        {
            damageList.Add(FatigueCheckPointHotSpotDamageComputerHelper.ComputeAndAddDamage(snCurveSpec, hotSpotTimeStepInformation, rainflowCycleCounts[resultPointIndex][0].Cycles, counter++, alpha));
            damageList.Add(FatigueCheckPointHotSpotDamageComputerHelper.ComputeAndAddDamage(snCurveSpec, hotSpotTimeStepInformation, rainflowCycleCounts[resultPointIndex][1].Cycles, counter++, alpha));
            // The combined series receives the plain thickness correction factor rather than the
            // scaled alpha.
            damageList.Add(ComputeAndAddDamageEfficientStressRange(snCurveSpec, hotSpotTimeStepInformation, rainflowCycleCounts[resultPointIndex][2], counter++, thicknessCorrectionFactor));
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
        // Unlike the CF12 path, τ_parallel is associated range 1 here, and it must hold one value
        // per cycle.
        var tauParallelRanges = rainflowCycleCount.AssociatedRanges[1];
        var counter = 0;
        var cycles = new List<(double, double)>();
        foreach (var (meanStress, rangeStress) in rainflowCycleCount.Cycles)
        {
            var stress = ComputeTheEfficientHotSpotStress(rangeStress, tauParallelRanges[counter++]);
            cycles.Add((meanStress, stress.EffectiveStressRange));
        }
        return FatigueCheckPointHotSpotDamageComputerHelper.ComputeAndAddDamage(snCurveSpec, hotSpotTimeStepInformation, cycles, resultPointNumber, thicknessCorrectionFactor);
    }

    private IHotSpotStress ComputeTheEfficientHotSpotStress(double normalStressRange, double tauParallelRange)
    {
        // Passes Method rather than Alpha, so Alpha does not enter this series' stress values.
        return HotSpotStressComputerFactory.Create(Method, normalStressRange, tauParallelRange);
    }
}
