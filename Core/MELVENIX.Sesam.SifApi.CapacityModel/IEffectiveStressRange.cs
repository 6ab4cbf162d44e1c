/*
 * Computes damage from rainflow cycle counts using a named SN curve, a thickness correction factor
 * and hot-spot time-step information.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IEffectiveStressRange
    {
        /// <summary>
        /// Each entry pairs a cycle-count index with its damage array.
        /// </summary>
        List<(int CycleCountIndex, double[] Damage)> ComputeDamage(
            string institution,
            string name,
            ISnCurveLibrary snCurveLibrary,
            double thicknessCorrectionFactor,
            ITimeStepInformation hotSpotTimeStepInformation,
            List<List<IRainflowCycleCount>> rainflowCycleCounts);
    }
}
