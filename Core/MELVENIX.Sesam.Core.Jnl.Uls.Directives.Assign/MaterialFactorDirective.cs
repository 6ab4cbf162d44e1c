/*
 * Assign directive holding a single material factor, Gamma, which ToString appends after the base
 * text using the invariant culture so the decimal separator is a point.
 */
using MELVENIX.Sesam.Core.Directives;
using System.Globalization;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;

#region Material factor
/// <summary>
/// A Assign Material Factor directive.
/// </summary>
public class MaterialFactorDirective : ExecutionDirective<IAssignable>, IAssignable
{
    public double Gamma { get; set; }

    public override string GetMoniker()
    {
        return "MATERIAL-FACTOR";
    }

    public override string ToString()
    {
        return base.ToString() + " " + this.Gamma.ToString(CultureInfo.InvariantCulture);
    }
}
#endregion
