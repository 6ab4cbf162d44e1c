using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

/// <summary>
/// Selects which fatigue results are dumped and to which file.
/// </summary>
public class FatigueResultsDump : ExecutionDirective<IDefinable>, IDefinable
{
    public FatigueResultsDumpSelection Selection { get; set; }
    public string FileName { get; set; }
    public FileStatus FileStatus { get; set; }

    public TimeFatigueDamage TimeFatigueDamage { get; set; }
    public TimeSeriesStressRange TimeSeriesStressRange { get; set; }
    public FatigueStressTimeSeries FatigueStressTimeSeries { get; set; }

    public override string GetMoniker() => "FATIGUE-RESULTS-DUMP";
}
