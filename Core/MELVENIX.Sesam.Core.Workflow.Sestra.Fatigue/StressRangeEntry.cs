using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

/// <summary>
/// Carries stress ranges data from the screening fatigue workflow to the result writers.
/// The entry includes the check side and element number directly,
/// avoiding the need to reverse-map internal IDs or guess the side.
/// </summary>
public sealed record StressRangeEntry(
    int ElementNumber,
    SesamFatigueElementCheck ElementCheck,
    SesamFatigueCheckPointSide Side,
    IReadOnlyList<MELVENIX.Sesam.SifApi.CapacityModel.ResultPointStressRanges> StressRanges);
