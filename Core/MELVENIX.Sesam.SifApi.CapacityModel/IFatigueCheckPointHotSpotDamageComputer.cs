/*
 * Hot-spot damage computer. The method and alpha are write-only settings, and rainflow counts with
 * time-step information come in through SetHotSpotFinalResults. ComputeDamage takes the SN curve
 * inputs, and GetDamage returns cycle-index and damage-array pairs.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IFatigueCheckPointHotSpotDamageComputer
    {
        CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethodS4341 Method { set; }
        double Alpha { set; }
        void SetHotSpotFinalResults(List<List<IRainflowCycleCount>> rainflowCycleCount, ITimeStepInformation hotSpotTimeStepInformation);
        void ComputeDamage(CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethod method, string institution, string name,ISnCurveLibrary snCurveLibrary, double thicknessCorrectionFactor);
        List<(int cycleIndex,double[] damage)> GetDamage();
    }
}
