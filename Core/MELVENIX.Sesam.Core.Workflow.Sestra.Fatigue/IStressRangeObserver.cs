/*
 * Receives per-result-point stress ranges for an element check point, with the same number, check
 * and side that StressRangeEntry carries.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

public interface IStressRangeObserver
{
    bool IsRecording { get; }
    void OnStressRangesComputed(int internalElementId, int checkPointId, int elementNumber, SesamFatigueElementCheck elementCheck, SesamFatigueCheckPointSide side, IReadOnlyList<ResultPointStressRanges> stressRanges);
}
