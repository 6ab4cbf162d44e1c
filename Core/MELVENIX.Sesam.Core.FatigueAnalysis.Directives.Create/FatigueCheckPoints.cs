/*
 * Creatable directive wrapping one check point definition, such as an element check or a hot spot
 * check.
 */
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public class FatigueCheckPoints : ExecutionDirective<ICreatable>, ICreatable
{
    public IFatigueCheckPoints CheckPoints { get; set; }

    public override string GetMoniker() => "FATIGUE-CHECK-POINTS";
}
