/*
 * Runnable directive naming a fatigue check run with its description, calculation type and whether
 * results are saved.
 */
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;

public class FatigueCheck : ExecutionDirective<IRunnable>, IRunnable
{
    public string RunName { get; set; }
    public string RunDescription { get; set; }
    public RunCalculationType RunCalculationType { get; set; }
    /// <summary>
    /// True only for the three hot spot calculation types listed; every other type gives false.
    /// </summary>
    public bool IsHotspotCheck => RunCalculationType == RunCalculationType.HotspotFatigueCheckPlate
                               || RunCalculationType == RunCalculationType.HotspotFatigueCheckPlateMultiDir
                               || RunCalculationType == RunCalculationType.HotspotMultiaxial;
    public bool SaveResults { get; set; }
}
