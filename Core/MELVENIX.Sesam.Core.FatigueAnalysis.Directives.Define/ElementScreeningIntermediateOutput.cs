/*
 * Definable directive choosing the level and text format of the intermediate element screening
 * output; only its moniker is overridden.
 */
using MELVENIX.Sesam.Core.Directives;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

public class ElementScreeningIntermediateOutput : ExecutionDirective<IDefinable>, IDefinable
{
    public ICheckPointAnalysisDataOptions Level { get; set; }
    public IntermediateOutputTextFormat TextFormat { get; set; }
    public override string GetMoniker() => "ELEMENT-SCREENING-INTERMEDIATE-OUTPUT";
}
