/*
 * Definable directive that sets whether fatigue damage goes to file, as ON or OFF, together with
 * the file prefix, name and format.
 */
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

public class FatigueDamageToFile : ExecutionDirective<IDefinable>, IDefinable
{
    public bool TimeSeriesOnFile { get; set; }
    public string FilePrefix { get; set; }
    public string FileName { get; set; }
    public string FileFormat { get; set; }

    public override string GetMoniker() => "FATIGUE-DAMAGE-TO-FILE";

    public override string ToString()
    {
        var stateMt = TimeSeriesOnFile ? "ON" : "OFF";
        // An empty or null prefix is written as two single quotes, so the prefix token is never
        // missing from the line.
        var prefix = string.IsNullOrEmpty(FilePrefix) ? "''" : $"{FilePrefix}";

        return $"{base.ToString()} {stateMt} {prefix} {FileName} {FileFormat}";
    }
}
