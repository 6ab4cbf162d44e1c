/*
 * Creatable directive defining a named weld normal line through two points, (X1, Y1, Z1) and (X2,
 * Y2, Z2).
 */
using System;
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public class WeldNormalLineDefinitionDirective : ExecutionDirective<ICreatable>, ICreatable
{
    public string Name { get; set; }
    public double? X1 { get; set; }
    public double? Y1 { get; set; }
    public double? Z1 { get; set; }
    public double? X2 { get; set; }
    public double? Y2 { get; set; }
    public double? Z2 { get; set; }

    public override string GetMoniker() => "WELD-NORMAL-LINE";

    /// <summary>
    /// Invariant formatting keeps dot decimals; an unset coordinate is null, prints as an empty
    /// token and leaves a double space.
    /// </summary>
    public override string ToString() => FormattableString.Invariant($"{base.ToString()} {Name} COORDINATES {X1} {Y1} {Z1} {X2} {Y2} {Z2}");
}
